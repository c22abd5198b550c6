/*
 * Static helpers for game UI code, grouped by task. Input checks validate player names and words
 * against regular expressions, lazily loaded prohibited and reserved word lists, and the glyphs of
 * a bitmap font. Display helpers toggle buttons and visibility, lay out clipped grid panels
 * between two pivot objects, resolve friend names and faces through ExternalAPIModule and Mode
 * state, and reload localized texts. VIP bonus values live in shared static fields;
 * UpdateVIPBonuses refills them only when the active item key changes, and every VIP query
 * refreshes or zeroes them before reading. MoveSlider attaches a MoveSliderScript that moves a
 * slider toward a SLIDERCHECK target over a duration, calls Complete and then removes itself.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Facebook;
using Kakao;

public class UIHelper
{
	public static List<string> ProhibitedWords = null;
	public static HashSet<string> ReservedWords = null;

	/// <summary>
	/// Anchored at both ends with "+", so an empty name fails and every character of the name must
	/// fall in the class, which includes Hangul syllables, ASCII letters, digits, hyphen and
	/// underscore.
	/// </summary>
	private static Regex _PATTERN_CORPS_NAME = new Regex(@"^[가-힣|a-z|A-Z|0-9|\-|_]+$");
	/// <summary>
	/// Rejects names made only of separators: "__-" fails here, while "a_" passes both checks.
	/// </summary>
	private static Regex _PATTERN_CORPS_NAME_SPECIAL_ONLY = new Regex(@"^[\-|_]+$");

	public static bool IsValidCorpsName(string name)
	{
		// check English A-Z,a-z,0-9 and Korean
		if (!_PATTERN_CORPS_NAME.IsMatch(name))
			return false;

		// check special characters only
		if (_PATTERN_CORPS_NAME_SPECIAL_ONLY.IsMatch(name))
			return false;

		return true;
	}

	/// <summary>
	/// Returns false when the lowercased word equals a reserved word or contains any prohibited
	/// word as a substring. For example, the prohibited entry "bad" also rejects "Badge". A null
	/// word throws at ToLower.
	/// </summary>
	public static bool IsValidWord(string checkWord)
	{
		// The list loads once per process. If the asset is missing, the list stays empty but
		// non-null, so loading is not retried.
		if (ProhibitedWords == null)
		{
			ProhibitedWords = new List<string>();

			// ReadLine returns null at end of data, which ends the loop. Entries are lowercased so
			// that comparison ignores case.
			TextAsset txtAsset = Resources.Load("Text/prohibited", typeof(TextAsset)) as TextAsset;
			if (txtAsset != null)
			{
				ByteReader reader = new ByteReader(txtAsset);
				while (true)
				{
					string str = reader.ReadLine();
					if (str != null)
					{
						str = str.ToLower();	// 소문자로 변환
						if (!ProhibitedWords.Contains(str))
							ProhibitedWords.Add(str);
					}
					else
					{
						break;
					}
				}
			}
		}

        // Loaded once, like the prohibited list. Reserved words only block exact matches, so a
        // HashSet is enough.
        if ( ReservedWords == null )
        {
            ReservedWords = new HashSet<string>();

            TextAsset txtAsset = Resources.Load("Text/reserved", typeof(TextAsset)) as TextAsset;
            if ( txtAsset != null )
            {
                ByteReader reader = new ByteReader( txtAsset );
                while ( true )
                {
                    string str = reader.ReadLine();
                    if ( str != null )
                    {
                        str = str.ToLower();    // 소문자로 변환
                        if ( !ReservedWords.Contains( str ) )
                            ReservedWords.Add( str );
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

		string checkWordLower = checkWord.ToLower();

        // 예약어인지 체크
        if ( ReservedWords.Contains( checkWordLower ) )
            return false;

		// Substring test. An empty line in the prohibited file would match every word, because
		// IndexOf of an empty string returns 0.
		foreach (string w in ProhibitedWords)
		{
			if (checkWordLower.IndexOf(w) >= 0)
			{
				return false;
			}
		}

		return true;
	}

	private static string sNameBlockCharacters = "~`!@#$%^&*+=|'\"{}<>,./?\\[]";
	private static string sMessageBlockCharacters = "`%&|'\"{}<>/[]";
	/// <summary>
	/// Rejects the text if any character is in the block set for useFlag or has no glyph in the
	/// font's bitmap data. Empty text passes.
	/// </summary>
	public static bool IsValidFont(string text, UIFont font, string useFlag)
	{
		// In one-world builds the check is skipped and all text is accepted.
		if( Version.isOneWorld() )	return true;

		// Any useFlag other than "name" or "message" falls back to the stricter name set.
		string bChars = sNameBlockCharacters;
		if ("name" == useFlag)
			bChars = sNameBlockCharacters;
		else if ("message" == useFlag)
			bChars = sMessageBlockCharacters;

		BMFont bmFont = font.bmFont;
		for (int i = 0; i < text.Length; ++i)
		{
			if (bChars.IndexOf(text[i]) >= 0)
				return false;
			if (bmFont.GetGlyph(text[i]) == null)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Does nothing for null. Comparing activeInHierarchy means an object hidden by an inactive
	/// parent is still passed to NGUITools.SetActive when asked to activate.
	/// </summary>
	public static void SetActive(GameObject go, bool active)
	{
		if (go == null) return;

		if (go.activeInHierarchy != active)
		{
			NGUITools.SetActive(go, active);
		}
	}

	/// <summary>
	/// Applies the flag to all UIButtonEx, UIImageButton and UIButtonMessage components on the
	/// object itself, not on its children.
	/// </summary>
	public static void EnableButton(GameObject button, bool enable)
	{
        if ( button == null ) return;

		try
		{
			UIButtonEx[] btns = button.GetComponents<UIButtonEx>();
			foreach (var b in btns)
			{
				b.isEnabled = enable;
			}
			UIImageButton[] imgbtns = button.GetComponents<UIImageButton>();
			foreach (var ib in imgbtns)
			{
				ib.enabled = enable;
			}
			UIButtonMessage[] msgbtns = button.GetComponents<UIButtonMessage>();
			foreach (var mb in msgbtns)
			{
				mb.enabled = enable;
			}
		}
		catch (Exception e)
		{
			// Errors are swallowed, and they are logged only when debug logging is on.
			if (DebugHelper.enableLog)
				Debug.LogWarning(e);
		}
	}

	/// <summary>
	/// Result is the AND over UIButtonEx.isEnabled and UIImageButton.enabled. UIButtonMessage is
	/// not consulted. An object with neither component reports true.
	/// </summary>
	public static bool IsEnableButton(GameObject button)
	{
		bool bResult = true;
		UIButtonEx[] btns = button.GetComponents<UIButtonEx>();
		foreach (var b in btns)
		{
			bResult = bResult && b.isEnabled;
		}
		UIImageButton[] imgbtns = button.GetComponents<UIImageButton>();
		foreach (var ib in imgbtns)
		{
			bResult = bResult && ib.enabled;
		}
		return bResult;
	}

	public static void StretchGrid(GameObject listPanel, GameObject gridObject, GameObject dialogStretchPanel, GameObject pivotLeftTop, GameObject pivotRightBottom)
	{
		StretchGridEx(listPanel, gridObject, dialogStretchPanel, pivotLeftTop, pivotRightBottom, 0.1f, Vector3.one);
	}
	/// <summary>
	/// The clip area spans the two pivots, scaled by the smaller axis of the stretch panel's scale.
	/// The list panel is centred between the pivots, and the grid is shifted so its first cell
	/// starts at the left-top pivot.
	/// </summary>
	public static void StretchGridEx(GameObject listPanel, GameObject gridObject, GameObject dialogStretchPanel, GameObject pivotLeftTop, GameObject pivotRightBottom, float scrollDelta, Vector3 extraScale)
	{
		UIPanel panel = listPanel.GetComponent<UIPanel>();
		UIGrid grid = null;
		if (gridObject != null)
		{
			grid = gridObject.GetComponent<UIGrid>();
		}

		Vector3 panelScale = dialogStretchPanel.transform.localScale;
		// Using the smaller axis keeps the content aspect. With pivots at local x -200 and 200 and
		// a panel scale of (0.8, 1), width = 400 * 0.8 * extraScale.x = 320.
		float min = Mathf.Min(panelScale.x, dialogStretchPanel.transform.localScale.y);

		// width, height
		float width = Mathf.Abs(pivotLeftTop.transform.localPosition.x - pivotRightBottom.transform.localPosition.x) * min * extraScale.x;
		float height = Mathf.Abs(pivotLeftTop.transform.localPosition.y - pivotRightBottom.transform.localPosition.y) * min * extraScale.y;
		// Only the clip size changes; the clip centre (x, y) is kept.
		Vector4 vec = panel.clipRange;
		panel.clipRange = new Vector4(vec.x, vec.y, width, height);

		if (gridObject != null)
		{
			gridObject.transform.localScale = new Vector3(min, min, 1.0f);
		}
		// position
		float posX = (pivotLeftTop.transform.position.x + pivotRightBottom.transform.position.x) * 0.5f;
		// Midpoint in world space. Only x and y are replaced below, so the panel keeps its own z.
		float posY = (pivotLeftTop.transform.position.y + pivotRightBottom.transform.position.y) * 0.5f;

		Vector3 targetPos = listPanel.transform.position;
		targetPos.x = posX;
		targetPos.y = posY;

		listPanel.transform.position = targetPos;

		// x, y
		if (grid != null)
		{
			// Captured before the grid is moved, so later branches mix this old local y with
			// freshly read local values.
			Vector3 gridLocalPos = grid.transform.localPosition;
			Vector3 gridWorldPos = pivotLeftTop.transform.position;
			// Horizontal: the grid is placed at the pivot's world x and the panel centre y, then
			// moved right by half a scaled cell so the first cell's centre sits inside the left
			// edge.
			if (grid.arrangement == UIGrid.Arrangement.Horizontal)
			{
				gridWorldPos.y = posY;
				grid.transform.position = gridWorldPos;
				gridLocalPos.x = grid.transform.localPosition.x + grid.cellWidth * 0.5f * min 
					* extraScale.x;
				// With several rows, y is raised by half a cell from the pre-move local y; a
				// single row keeps its new centred y.
				if (grid.maxPerLine > 1)
				{
					gridLocalPos.y = gridLocalPos.y
						+ grid.cellHeight * 0.5f * min * extraScale.y;
				}
				else
				{ 
					gridLocalPos.y = grid.transform.localPosition.y; 
				}
			}
			else if (grid.arrangement == UIGrid.Arrangement.Vertical)
			{
				// Vertical: the grid is centred on x at the pivot's top y, then moved down by half
				// a scaled cell.
				gridWorldPos.x = posX;
				grid.transform.position = gridWorldPos;
				gridLocalPos.x = grid.transform.localPosition.x;
				gridLocalPos.y = grid.transform.localPosition.y - grid.cellHeight * 0.5f * min
					* extraScale.y;
			}
			// For any other arrangement this writes back the unchanged captured position.
			grid.transform.localPosition = gridLocalPos;
		}
	}

	// true = show, false = hide
	public static bool ShowByLayer(GameObject go, bool show)
	{
		// Hides an object by moving it and its children to the layer named "null" rather than
		// deactivating it, and shows it by moving it back to "Default". Returns false on null
		// input or on any exception.
		if (go == null)
		{
			return false;
		}

		try
		{
			int layer = LayerMask.NameToLayer("Default");
			if (!show)
			{
				layer = LayerMask.NameToLayer("null");
			}

			NGUITools.SetLayer(go, layer);
			// DontRequireReceiver lets objects without an OnShowByLayer handler pass without
			// error.
			go.SendMessage("OnShowByLayer", show, SendMessageOptions.DontRequireReceiver);

			// start() 에서 init anchor가 편의상 내부적으로 false 해놓았다가 활성상태가 되면 true로 바꾸기 때문에 이런 조치를 했음
			if (show)
			{
				// Covers anchors on the object and on all of its children.
				UIAnchor[] anchors = go.GetComponentsInChildren<UIAnchor>(); //패널등 전부
				foreach (UIAnchor uiAchor in anchors)
				{
					uiAchor.uiCamera = WarcloudApp.UICam.mainObject.camera;
				}
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog)
				Debug.LogWarning(e);
			return false;
		}
		return true;
	}

	public static void HideFromStart(GameObject gameObject)
	{
		// Only an enabled anchor triggers the move, which drops the object one screen height below
		// its parent's origin and keeps z.
		UIAnchor anchor = gameObject.GetComponent<UIAnchor>();
		if (anchor != null && anchor.enabled)
		{
			gameObject.transform.localPosition = new Vector3(0f, -Screen.height, gameObject.transform.localPosition.z);
		}
	}

	public static void PopupScale(GameObject gameObject)
	{
		PopupScale(gameObject, 0.2f, 1.2f);
	}

	/// <summary>
	/// The pop-in starts oversized and eases back to its resting scale. With a duration of 0.2, a
	/// scale of 1.2 and a resting scale of 1, it starts at 1.2 and shrinks to 1.
	/// </summary>
	public static void PopupScale(GameObject gameObject, float duration, float scale)
	{
		Vector3 destScale = gameObject.transform.localScale;
		// When a TweenScale already exists, its target is used as the resting size, so a call
		// during a running tween returns to that target and not to an intermediate scale.
		TweenScale ts = gameObject.GetComponent<TweenScale>();
		if (ts != null)
			destScale = ts.to;
		gameObject.transform.localScale = destScale * scale;
		TweenScale.Begin(gameObject, duration, destScale).method = UITweener.Method.EaseInOut;
	}

	/// <summary>
	/// Copies local scale and position only; rotation is left as it was.
	/// </summary>
	public static void ApplyTransform(GameObject target, GameObject source)
	{
		target.transform.localScale = source.transform.localScale;
		target.transform.localPosition = source.transform.localPosition;
	}

	public static void ApplyTransform(GameObject target, Vector3 pos, Vector3 scale)
	{
		target.transform.localScale = scale;
		target.transform.localPosition = pos;
	}

	/// <summary>
	/// Does nothing when the check has no slider. An existing MoveSliderScript is reused; its Start
	/// runs once, so a reused script keeps its earlier start value and elapsed time.
	/// </summary>
	public static void MoveSlider(SLIDERCHECK check, float duration)
	{
		if (check.slider != null)
		{
			MoveSliderScript prv = check.slider.gameObject.GetComponent<MoveSliderScript>();

			if (null == prv)
			{
				prv = check.slider.gameObject.AddComponent<MoveSliderScript>();
			}

			prv.check = check;
			prv.duration = duration;
		}
	}

	/// <summary>
	/// Matches either the game account id or the external platform user id.
	/// </summary>
	public static bool IsMyUserID(String user_id)
	{
		if (Mode.abs_me.account.user_id == user_id) return true;
		if (ExternalAPIModule.mExtUser != null &&
			ExternalAPIModule.mExtUser.user_id == user_id) return true;
		return false;
	}

	public static JsonNeighbor GetNeighbor(string user_id)
	{
		JsonNeighbor jn;
		if (Mode.abs_me.neighbors.TryGetValue(user_id, out jn))
		{
			return jn;
		}
		return null;
	}

	public static bool IsNeighbor(string user_id)
	{
		return ExternalAPIModule.IsRegisteredFriend(user_id);
	}

	public static string GetNeighborName(string user_id)
	{
		return GetNeighborName(user_id, null);
	}

	/// <summary>
	/// Tries the sources in order and takes the first non-empty name: external friend name by id,
	/// friend name through the stored facebook id, own force nickname, then neighbor nickname. If
	/// all are empty, it returns default_name, or the localized "anonymous" text when default_name
	/// is null.
	/// </summary>
	public static string GetNeighborName(string user_id, string default_name)
	{
		string name = ExternalAPIModule.GetFriendName(user_id);
		if (!string.IsNullOrEmpty(name))
		{
			return name;
		}

		ExternalFriendInfo friendInfo = ExternalAPIModule.GetFriendInfo(user_id);
		if (friendInfo != null && !string.IsNullOrEmpty(friendInfo.facebook_id))
		{
			name = ExternalAPIModule.GetFriendName(friendInfo.facebook_id);
		}

		if (!string.IsNullOrEmpty(name))
		{
			return name;
		}

		if (Mode.abs_me.account.user_id == user_id)
		{
			name = Mode.abs_me.force.nickname;
		}
		else
		{
			if (Mode.abs_me.neighbors.ContainsKey(user_id))
			{
				JsonNeighbor jn = Mode.abs_me.neighbors[user_id];
				name = jn.nickname;
			}
		}

		if (string.IsNullOrEmpty(name))
		{
			// 지인이 아닌 상대편 NPC가 전송한 메시지인 경우
			if (default_name == null)
				name = LangConf.GetText("anonymous");
			else
				name = default_name;
		}
		// An empty default_name is returned as an empty string, because only null selects
		// "anonymous".
		return name;
	}

	public static bool isNPC(string user_id)
	{
		// The three fixed ids treated as NPC accounts.
		if(user_id == "patton" || user_id == "rommel" || user_id == "admin")
			return true;
		return false;
	}

	/// <summary>
	/// A unit whose nickname is empty or still equals its type's default name shows the type's
	/// localized name, so unrenamed units follow the current language.
	/// </summary>
	public static String LocalizeUnitNickname(JsonUnit ju, JsonUnitType jut)
	{
		if (string.IsNullOrEmpty(ju.nickname) || jut.name_default == ju.nickname)
		{
			return jut.name;
		}
		else
		{
			return ju.nickname;
		}
	}

	public static String LocalizeUnitNickname(string nickname, JsonUnitType jut)
	{
		return string.IsNullOrEmpty(nickname) || jut.name_default == nickname
			 ? jut.name : nickname;
	}
	/// <summary>
	/// Priority: the two fixed NPC sprites, the current external user's profile image,
	/// config-driven NPC sprites (including "admin"), then the friend's profile URL, or the default
	/// icon when no URL is known.
	/// </summary>
	public static void SetFace(string user_id, WWWTexture FaceTexture)
	{
		if (user_id == "patton")
			FaceTexture.spriteName = "img_mission_npc_1";
		else if (user_id == "rommel")
			FaceTexture.spriteName = "img_mission_npc_2";
		else if (ExternalAPIModule.mExtUser != null && ExternalAPIModule.mExtUser.user_id == user_id)
		{
			FaceTexture.SetURL(ExternalAPIModule.mExtUser.profile_image_url);
		}
		else
		{
			if (isNPC(user_id))
			{
				NPC npc = NPCConfig.Instance[user_id];

				// NPC는 png로 하보는 방법이 확실.
				FaceTexture.spriteName = npc.sprite;
				Util.ResizeFixedSizeSprite(FaceTexture.defaultSprite, new Vector3(64f, 64f, 1f));
			}
			else
			{
				// Stays empty on the facebook lookup path, so the default icon is shown at once
				// and replaced later if the request finds an image.
				string url = string.Empty;
				ExternalFriendInfo efi = ExternalAPIModule.GetFriendInfo(user_id);
				if (efi != null && efi.mJsonFriend != null)
				{
					if (string.IsNullOrEmpty(efi.mJsonFriend.profile_image_url))
					{
						if( !string.IsNullOrEmpty(efi.mJsonFriend.facebook_id) )
						{
							// On success the fetched record replaces the cached friend data, so
							// later calls use its profile URL directly. Failed requests leave the
							// default icon in place.
							Util.StartCoroutine(ExternalAPIModule.RequestFacebookAccountInfo(efi.mJsonFriend.facebook_id, (FBResult result) => {
								if ( string.IsNullOrEmpty(result.Error) && 
								     result.Text != null )
								{
									JsonFriend fr = ExternalAPIModule.ParseFacebookAccountQueryResult(result.Text);
									if(fr != null)
									{
										efi.mJsonFriend = fr;
										if ( string.IsNullOrEmpty(efi.mJsonFriend.profile_image_url) == false )
										{
											FaceTexture.SetURL(efi.mJsonFriend.profile_image_url);
										}
									}
									return;
								}
							}));
						}
					}
					else
						url = efi.mJsonFriend.profile_image_url;
				}

				if (string.IsNullOrEmpty(url))
					FaceTexture.spriteName = "default_friend_icon";
				else
					FaceTexture.SetURL(url);
			}
		}
	}

	public static void SetFace(JsonNeighbor jn, WWWTexture FaceTexture)
	{
		if (jn.is_npc == true)
		{
			NPC npc;
			// An NPC neighbor missing from the config leaves the texture unchanged.
			if (NPCConfig.Instance.TryGetValue(jn.id, out npc))
			{
				FaceTexture.spriteName = npc.sprite;
				Util.ResizeFixedSizeSprite(FaceTexture.defaultSprite, new Vector3(64f, 64f, 1f));		
			}
		}
		else
		{
			SetFace(jn.id, FaceTexture);
		}
	}

	public static void SetMyNPC(NPCAdjutant npc) 
	{
		npc.SetFace( Mode.GetNPCType(Util.IsUS()) );
	}

	public static void SetNeighborNPC(NPCAdjutant npc, JsonNeighbor jn) 
	{
		string npcType = Mode.me.force.aide;
		if (string.IsNullOrEmpty(npcType))
		{
			// Any nationality other than "us" gets the German default.
			npcType = jn.nationality == "us" ? "default-us" : "default-ger";
		}
		npc.SetFace( npcType );
	}

	public static void SetEnemyNPC(NPCAdjutant npc, JsonForce enemy) 
	{
		string npcType = enemy.aide;
		if (string.IsNullOrEmpty(npcType))
		{
			npcType = enemy.nationality == "us" ? "default-us" : "default-ger";
		}
		npc.SetFace( npcType );
	}

	public static bool isKorean()
	{
		return Localization.instance.currentLanguage == "L_Korean";
	}

	public static void ChangeLanguage(string newLang)
	{
		if (Localization.instance.currentLanguage != newLang)
		{
			Localization.instance.currentLanguage = newLang;
		}

		_FontObjects.FontType ftype = _FontObjects.FontType.Default;

		ftype = _FontObjects.FontType.Chinese;

		WarcloudApp.FONT.defaultFont = ftype;

		// Metadata JSON is reloaded only in the basecamp scene; the text overrides are reapplied
		// in every case.
		if(WarcloudApp.Main.Script.isBasecamp) {
			// 메타 정보를 갱신해준다.
			WJson.LoadAllJson();
		}
		UpdateLanguageText();
	}

	/// <summary>
	/// Returns relativeSize times local scale, which is the label's size in parent units. For
	/// wrapped labels (non-zero lineWidth), it logs a warning and returns (1, 1) instead.
	/// </summary>
	public static Vector2 GetTextDimension(UILabel label)
	{
		if (label.lineWidth != 0)
		{
			Debug.LogWarning("GetTextDimension function only works for uilabel which lineWidth is zero.");
			return Vector2.one;
		}

		Vector3 scale = label.gameObject.transform.localScale;
		Vector3 relativeScale = label.relativeSize;
		Vector2 result = new Vector2(relativeScale.x * scale.x, relativeScale.y * scale.y);
		return result;
	}

	public static void UpdateLanguageText()
	{
		// Runs only after server metadata has loaded; before that it does nothing, including the
		// follow-up share-text refresh.
		if (Util.RPC != null && Util.RPC.metadata_loaded )
		{
			string lang = Localization.instance.currentLanguage;

			foreach (JsonExtraText txt in Mode.meta.extraTexts.Values)
			{
				string text = null;

				// Vietnamese gets no per-entry override. Its dictionary is rebuilt by
				// UpdateKeyToDictionary after the loop.
				if (lang == "L_Vietnam")
				{
//					Vietnam UTF-8 Combination problem
				}
				else
				{
					// Only Korean and English have fields here. For any other language, text stays
					// null and no entry is touched.
					if (lang == "L_Korean")
					{
						text = txt.korean;
					}
					else if (lang == "L_English")
					{
						text = txt.english;
					}

					if (!string.IsNullOrEmpty(text))
					{
						// Metadata stores escapes as literal two-character sequences, so
						// backslash-n becomes a real newline before the entry is stored.
						text = text.Replace(@"\n", "\n");
						text = text.Replace(@"\r", "\r");
						text = text.Replace(@"\t", "\t");
						
						Localization.instance.UpdateDictionary(txt.id, text);
					}
				}
			}
			if(lang == "L_Vietnam")
			{
				Localization.instance.UpdateKeyToDictionary();
			}
			
			AfterUpdateLanguageText();
		}
	}

	/// <summary>
	/// Rebuilds each share's title and description from localization keys such as
	/// "FacebookShare[key].title", so shares follow the current language.
	/// </summary>
	public static void AfterUpdateLanguageText()
	{
		foreach (string fsKey in Mode.meta.facebookShares.Keys)
		{
			Mode.meta.facebookShares[fsKey].title = LangConf.GetText("FacebookShare[" + fsKey + "].title");
			Mode.meta.facebookShares[fsKey].description = LangConf.GetText("FacebookShare[" + fsKey + "].desc");
		}
	}

	public static GameObject AddBasecampTileImage(GameObject parentObject, GameObject prefab, string tileID)
	{
		GameObject config = null;
		// Returns null when no basecamp is loaded.
		if (WarcloudApp.BC != null)
		{
			// The child is given the prefab's own local offset, rotation and scale under the new
			// parent.
			config = NGUITools.AddChild(parentObject, prefab);
			config.transform.localPosition = prefab.transform.localPosition;
			config.transform.localRotation = prefab.transform.localRotation;
			config.transform.localScale = prefab.transform.localScale;
			UITexture uiTexture = config.GetComponent<UITexture>();
			if (uiTexture != null)
			{
				uiTexture.mainTexture = Util.GetBasecampTileTexture(tileID);
			}
		}
		return config;
	}

	public static void SetRank(string rank, UISprite spr, UILabel label)
	{
		// A null rank shows the ladder's default rank. A rank missing from metadata leaves both
		// the sprite and the label unchanged.
		if (rank == null) { rank = Util_ServerValue.Ladder.DefaultRank; }

		JsonRankInfo jri;
		if (Mode.meta.rankInfo.TryGetValue(rank, out jri))
		{
			if (spr != null)
			{
				spr.spriteName = jri.sprite;
				spr.MakePixelPerfect();
			}
			if (label != null)
			{
				label.text = jri.name;
			}
		}
	}

	/// <summary>
	/// Key of the item whose bonuses are in the fields below; UpdateVIPBonuses skips parsing while
	/// the key is unchanged.
	/// </summary>
	static string _cached_vip_item = string.Empty;
	static int _vip_bonus_duration = 0;
	static int _vip_bonus_supply = 0;
	static int _vip_bonus_coin = 0;
	static int _vip_bonus_fuel = 0;
	static int _vip_bonus_energy = 0;
	static int _vip_bonus_repair = 0;
	static int _vip_bonus_heal = 0;
	static int _vip_bonus_defense = 0;

	/// <summary>
	/// Clears only the key, so the next update parses the item again.
	/// </summary>
	public static void ResetVIPCache()
	{
		_cached_vip_item = string.Empty;
	}

	static void ResetVIPBonuses()
	{
		_vip_bonus_duration = 0;
		_vip_bonus_supply = 0;
		_vip_bonus_coin = 0;
		_vip_bonus_fuel = 0;
		_vip_bonus_energy = 0;
		_vip_bonus_repair = 0;
		_vip_bonus_heal = 0;
		_vip_bonus_defense = 0;
	}

	/// <summary>
	/// A VIP is active only when the force has a non-empty vip_item and a positive vip_cooltime.
	/// Returns true if any parsed bonus is positive.
	/// </summary>
	public static bool HasVIPBonusAvailable()
	{
		if (Mode.abs_me != null
		    && Mode.abs_me.force != null
		    && !string.IsNullOrEmpty(Mode.abs_me.force.vip_item) 
		    && Mode.abs_me.force.vip_cooltime > 0)
		{
			UpdateVIPBonuses(Mode.abs_me.force.vip_item);
		}
		else
			ResetVIPBonuses();

		return _vip_bonus_duration > 0
		    || _vip_bonus_supply > 0
		    || _vip_bonus_coin > 0
		    || _vip_bonus_fuel > 0
		    || _vip_bonus_energy > 0
		    || _vip_bonus_repair > 0
		    || _vip_bonus_heal > 0
		    || _vip_bonus_defense > 0;
	}

	/// <summary>
	/// Returns true when there is no active bonus or the current item type is unknown, and false
	/// when the compared item is unknown. Otherwise the compared item counts as better only if its
	/// cooltime value is strictly higher: 10 against 20 is true, and equal values are false.
	/// </summary>
	public static bool IsBetterVIPGrade(string compare_game_item_id)
	{
		if (!HasVIPBonusAvailable())
		{
			return true;
		}

		if (Mode.abs_me != null && Mode.abs_me.force != null && !String.IsNullOrEmpty(Mode.abs_me.force.vip_item))
		{
			JsonGameItemType itemType;
			Mode.meta.gameItemTypes.TryGetValue(Mode.abs_me.force.vip_item, out itemType);
			JsonGameItemType itemTypeCompare;
			Mode.meta.gameItemTypes.TryGetValue(compare_game_item_id, out itemTypeCompare);
			if (itemType == null)
			{
				return true;
			}
			if (itemTypeCompare == null)
			{
				return false;
			}

			return GetVIPCooltime(itemType) < GetVIPCooltime(itemTypeCompare);
		}

		return true;
	}

	/// <summary>
	/// Only the "vip-s" and "vip-ss" items enable this, and only while a VIP is active.
	/// </summary>
	public static bool IsSupportedVIPDeploy()
	{
		if (Mode.abs_me != null && Mode.abs_me.force != null && !String.IsNullOrEmpty(Mode.abs_me.force.vip_item) && Mode.abs_me.force.vip_cooltime > 0)
		{
			return Mode.abs_me.force.vip_item == "vip-s" || Mode.abs_me.force.vip_item == "vip-ss";
		}

		return false;
	}

	public static bool IsSupported5XCombatSpeed()
	{
		if (Mode.abs_me != null && Mode.abs_me.force != null && !String.IsNullOrEmpty(Mode.abs_me.force.vip_item) && Mode.abs_me.force.vip_cooltime > 0)
		{
			return Mode.abs_me.force.vip_item == "vip-s" || Mode.abs_me.force.vip_item == "vip-ss";
		}

		return false;
	}

	/// <summary>
	/// Scans "name:value" lines and returns the first cooltime value, or 0 if there is none. Each
	/// 'd' and '%' is stripped before parsing, so "cooltime:30%" gives 30.
	/// </summary>
	static int GetVIPCooltime(JsonGameItemType itemType)
	{
		foreach (string it in itemType.regen_accel.Split(new char[]{'\n'}))
		{
			string[] str = it.Split(new char[]{':'});
			int value = 0;
			try
			{
				// A line without a colon (index error) or with a non-numeric value is logged and
				// skipped.
				value = int.Parse(Regex.Replace(str[1], "[d%]", string.Empty));
			}
			catch (Exception e)
			{
				Debug.LogError(it+" "+e.ToString());
				continue;
			}
			switch (str[0])
			{
			case "cooltime":
				return value;
			}
		}

		return 0;
	}

	/// <summary>
	/// Fills the bonus fields from the item's regen_accel lines. An unknown key or a non-"vip"
	/// category returns early and leaves the previous values and cache key in place.
	/// </summary>
	static void UpdateVIPBonuses(string key)
	{
		if (_cached_vip_item == key)
		{
			return;
		}

		JsonGameItemType jsonGameItemType;
		if (!Mode.meta.gameItemTypes.TryGetValue(key, out jsonGameItemType))
		{
			return;
		}

		if (jsonGameItemType.category != "vip")
		{
			return;
		}

		// The key is cached before parsing, so a line that fails to parse is not retried on later
		// calls.
		_cached_vip_item = key;

		ResetVIPBonuses();

		foreach (string it in jsonGameItemType.regen_accel.Split(new char[]{'\n'}))
		{
			string[] str = it.Split(new char[]{':'});
			// Combat speed lines are skipped before parsing, so they never reach the error log.
			if (str.Length > 0 && str[0] == "combatspeed")
			{
				// skip combat speed. This is calculated in other place.
				continue;
			}
			int value = 0;
			try
			{
				value = int.Parse(Regex.Replace(str[1], "[d%]", string.Empty));
			}
			catch (Exception e)
			{
				Debug.LogError(it+" "+e.ToString());
				continue;
			}
			switch (str[0])
			{
			case "cooltime":
				_vip_bonus_duration = value;
				break;
			case "coin":
				_vip_bonus_coin = value;
				break;
			case "supply":
				_vip_bonus_supply = value;
				break;
			case "fuel":
				_vip_bonus_fuel = value;
				break;
			case "heal":
				_vip_bonus_heal = value;
				break;
			case "defense":
				_vip_bonus_defense = value;
				break;
			case "repair":
				_vip_bonus_repair = value;
				break;
			case "energy":
				_vip_bonus_energy = value;
				break;
			// Unknown names are logged and ignored. If a name repeats, the later line wins.
			default:
				Debug.LogError("unknown bonus type "+str[0]);
				break;
			}
		}
	}

	/// <summary>
	/// Same refresh as HasVIPBonusAvailable, then checks a single bonus. The fuel, coin and energy
	/// variants below work the same way.
	/// </summary>
	public static bool IsVIPSupplySupported()
	{
		if (Mode.abs_me != null
		    && Mode.abs_me.force != null
		    && !string.IsNullOrEmpty(Mode.abs_me.force.vip_item) 
		    && Mode.abs_me.force.vip_cooltime > 0)
		{
			UpdateVIPBonuses(Mode.abs_me.force.vip_item);
		}
		else
			ResetVIPBonuses();

		return (_vip_bonus_supply > 0);
	}

	public static bool IsVIPFuelSupported()
	{
		if (Mode.abs_me != null
		    && Mode.abs_me.force != null
		    && !string.IsNullOrEmpty(Mode.abs_me.force.vip_item) 
		    && Mode.abs_me.force.vip_cooltime > 0)
		{
			UpdateVIPBonuses(Mode.abs_me.force.vip_item);
		}
		else
			ResetVIPBonuses();

		return (_vip_bonus_fuel > 0);
	}

	public static bool IsVIPCoinSupported()
	{
		if (Mode.abs_me != null
		    && Mode.abs_me.force != null
		    && !string.IsNullOrEmpty(Mode.abs_me.force.vip_item) 
		    && Mode.abs_me.force.vip_cooltime > 0)
		{
			UpdateVIPBonuses(Mode.abs_me.force.vip_item);
		}
		else
			ResetVIPBonuses();
		
		return (_vip_bonus_coin > 0);
	}

	public static bool IsVIPEnergySupported()
	{
		if (Mode.abs_me != null
		    && Mode.abs_me.force != null
		    && !string.IsNullOrEmpty(Mode.abs_me.force.vip_item) 
		    && Mode.abs_me.force.vip_cooltime > 0)
		{
			UpdateVIPBonuses(Mode.abs_me.force.vip_item);
		}
		else
			ResetVIPBonuses();
		
		return (_vip_bonus_energy > 0);
	}

	/// <summary>
	/// Coin uses inclusive limits, unlike the others: 10 coins give "coin-1", while 10 energy gives
	/// "energy-2".
	/// </summary>
	public static string GetCoinSprite (int amount)
	{
		if (amount <= 10) 
		{
			return "coin-1";
		} 
		else if (amount <= 100) 
		{
			return "coin-2";
		} 
		else 
		{
			return "coin-3";
		}
	}

	public static string GetEnergySprite (int amount)
	{
		if (amount < 10) 
		{
			return "energy-1";
		} 
		else if (amount < 30) 
		{
			return "energy-2";
		} 
		else 
		{
			return "energy-3";
		}
	}

	public static string GetSupplySprite (int amount)
	{
		if (amount < 100) 
		{
			return "supply-1";
		} 
		else if (amount < 800) 
		{
			return "supply-2";
		} 
		else 
		{
			return "supply-3";
		}
	}

	public static string GetFuelSprite (int amount)
	{
		if (amount < 50) 
		{
			return "fuel-1";
		} 
		else if (amount < 500) 
		{
			return "fuel-2";
		} 
		else 
		{
			return "fuel-3";
		}
	}

	/// <summary>
	/// Real time, in seconds, before which the guest prompt stays hidden. The first prompt can
	/// appear after 15 minutes, and each later one after the timer is reset.
	/// </summary>
	static float showTime_ConvertAccount = 900f;
	public static void ShowConvertAccountDialog()
	{
		// Shown only to guest logins. The timer is reset after showing, so the prompt cannot
		// repeat every frame.
		if (Util.isGuestLogin() && (showTime_ConvertAccount < Time.realtimeSinceStartup))
		{
			if(ContentsConfig.use_pubgame_market)
				Helper.View.Modal.ShowConvertAccount("text_notice_convert_account_from_guest_pubgame");
			else
				Helper.View.Modal.ShowConvertAccount("text_notice_convert_account_from_guest");
			ResetConvertAccountTimer();
		}
	}
	public static void ResetConvertAccountTimer()
	{
		showTime_ConvertAccount = Time.realtimeSinceStartup + 1800;	// 30분.
	}
}

/// <summary>
/// Shared target for an animated slider. Change records the target, MoveSliderScript moves toward
/// endvalue, and Complete snaps the slider to it.
/// </summary>
public class SLIDERCHECK
{
	public bool changed;
	public UISlider slider;
	/// <summary>
	/// Last requested target before clamping, used to ignore repeated identical requests.
	/// </summary>
	private float cachevalue;
	public float endvalue;
	
	public SLIDERCHECK()
	{
	}
	
	/// <summary>
	/// The stored target is clamped to [0, 1], but the cache keeps the raw value. After
	/// Change(1.5), endvalue is 1, and a second Change(1.5) does nothing. On a new instance,
	/// Change(0) also does nothing, because the cache starts at 0.
	/// </summary>
	public void Change(float _endval)
	{
		if(cachevalue != _endval)
		{
			changed = true;
			endvalue = _endval;
			cachevalue = _endval;
			
			if(1.0f < endvalue) endvalue = 1.0f;
			if(endvalue < 0f) endvalue = 0f;
		}
	}
	public void Complete()
	{
		slider.sliderValue = endvalue;
		changed = false;
		// The cache is kept, so requesting the same target again after completion is ignored.
		endvalue = 0;
	}
}

/// <summary>
/// Moves check.slider linearly from its value at Start to check.endvalue over duration seconds,
/// then snaps it to the target and removes itself.
/// </summary>
public class MoveSliderScript : MonoBehaviour
{
	public SLIDERCHECK check;
	public float duration;
	private float initval;
	private float deltasum;
	
	void Start()
	{
		initval = check.slider.sliderValue;
	}
	// Update is called once per frame
	void Update ()
	{
		// Elapsed time in seconds since this component started updating.
		deltasum += Time.deltaTime;
		
		// Completes only once elapsed time exceeds duration. With a duration of 0, this happens on
		// the first frame.
		if(duration < deltasum)
		{
			check.Complete();
			DestroyImmediate(this);
		}
		else
		{
			// With a start of 0.2, a target of 0.8 and a duration of 1, the value after 0.5 s is
			// 0.2 + 0.5 * 0.6 = 0.5.
			check.slider.sliderValue = initval+deltasum/duration*(check.endvalue - initval);
		}
	}
}
