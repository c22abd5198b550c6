/*
 * Drives a tabbed friends dialog with up to four categories: in-game friends, Facebook friends who
 * are not yet in-game friends, free gifts, and a fourth tab whose empty panel offers friend
 * registration. The base dialog asks GetProduct for each category's items, then builds new columns
 * with AddColumn or reuses old ones with ResetColumn, attaching click scripts (visit, help
 * request, invite, gift) keyed by friend key or product. In-game friend columns with no neighbor
 * data queue their keys, and LoadNeighborInfo sends them as one GetNeighbors request at a time.
 * Replies are sorted into static searched and ceasefire sets shared by every instance. The mode
 * (Normal/Help) and the last scroll index per category are also static, so they survive the dialog
 * being closed and reopened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Category click handler that waits one frame, then starts its owner's UpdateProducts
    /// coroutine with the category index it holds.
    /// </summary>
    public class _GiftCategory : ClickHandler<FriendHandler>
    {
        /// <summary>
        /// Category index this button stands for, passed unchanged to UpdateProducts.
        /// </summary>
        public int mIndex = 0;
        protected override IEnumerator OnClickTarget()
        {
            yield return null;
            StartCoroutine(Owner.UpdateProducts(mIndex));
        }
    }

    public class FriendHandler : BuildPartialDialogHandlerBase
    {
        /// <summary>
        /// Friend column components created by the private AddColumn. The refresh methods search
        /// this list by friend key or Facebook ID, and it is emptied each time GetProduct starts
        /// enumerating.
        /// </summary>
        private List<_friend_column> friend_columns_ = new List<_friend_column>();
        public enum State
        {
            Normal,         // 평상시 친구목록
            Help,           // 도움요청을 보낼 수 있는 목록
        };
        /// <summary>
        /// Static, so the mode is shared by all instances and kept across openings of the dialog;
        /// it decides the category count, which friends are listed and which click script a friend
        /// column gets.
        /// </summary>
        private static State mState = State.Normal;
		public string mOpponentNick;
		public string mOpponentNationality;
	
		/// <summary>
		/// Allocated with four slots in PrepareCategory, written by SaveLastIndex on disable and
		/// zeroed by ClearLastIndex; null until the first PrepareCategory.
		/// </summary>
		public static int[] lastIndex = null;	// 각 카테고리마다 마지막 보던 인덱스

        // manage search/ceasefire
        private List<string> waitNeighbors = new List<string>();
        /// <summary>
        /// Guard so only one GetNeighbors request is in flight. It is set before the request is
        /// sent and cleared on success, on failure, or when nothing is left to send.
        /// </summary>
        private bool while_loading_neighbor = false;
        /// <summary>
        /// Keys that came back in a GetNeighbors reply. Static, so a key is not requested again
        /// until ResetSearchedNeighbors clears it.
        /// </summary>
        private static HashSet<string> searchedNeighbors = new HashSet<string>();
        /// <summary>
        /// Keys that were requested but not returned in the reply; their columns show the ceasefire
        /// text. Adding a key to either set removes it from the other, so a key is never in both.
        /// </summary>
        private static HashSet<string> neighborsInCeaseFire = new HashSet<string>();

		/// <summary>
		/// Gift menu object this handler refers to; OnDisable drops the reference and may destroy
		/// it.
		/// </summary>
		public GameObject mGiftMenu = null;

        /// <summary>
        /// Setting the current state again does nothing, so saved scroll positions stay. A real
        /// change of mode clears every category's last index, so each tab starts at index 0 in the
        /// new mode.
        /// </summary>
        public void SetState(State newState)
        {
            if (mState == newState)
                return;

            mState = newState;

            switch (newState)
            {
            case State.Normal:
                ClearLastIndex();
                break;
            case State.Help:
                ClearLastIndex();
                break;
            }
        }

        protected override void Start()
        {
            base.Start();

            // Always tags the dialog as a Facebook listener; the dialog tag is added only when the
            // one-world check holds.
            ObjectTag.Tagging(gameObject, ObjectType.Facebook, "friendslistener");

            if (Version.isOneWorld())
            {
                ObjectTag.Tagging(gameObject, ObjectType.Dialog, "friendhandler");
            }            
        }

        public static void ClearLastIndex()
        {
            if (lastIndex != null)
                Array.Clear(lastIndex, 0, lastIndex.Length);
        }

        /// <summary>
        /// The invitation check comes first, so when invitations are enabled for a non-guest the
        /// count is 4 even in Help mode. Help mode gives a single category (in-game friends) only
        /// for guests or with invitations off; otherwise Normal mode gives 3.
        /// </summary>
        int mCatetoryCount
        {
            get
            {
                if (ContentsConfig.enabled_friend_invitation && !Util.isGuestLogin())
                {
                    return 4;
                }
                else if (mState == State.Help)
                {
                    return 1;
                }
                else
                {
                    return 3;
                }
            }
        }

        #region override

        public override int categoryCount { get { return mCatetoryCount; } }

        /// <summary>
        /// Returns a localization key for the tab label; indices 1 and 3 share the same key. Any
        /// other index returns no text and logs an error only when logging is enabled.
        /// </summary>
        protected override string GetCategoryText(int _idx)
        {
            string text = string.Empty;

            if (_idx == 0)
            {
                text = "text_category_appfriends";
            }
            else if (_idx == 1)
            {
                text = "text_category_friends";
            }
            else if (_idx == 2)
            {
                text = "text_category_gift";
            } else if (_idx == 3)
            {
                text = "text_category_friends";
            }
            else
            {
                if (DebugHelper.enableLog) { Debug.Log("Error : Catalog Not Exist !!"); }
            }

            return text;
        }

        /// <summary>
        /// The icon and size arrays have four entries each. The loop runs up to categoryCount,
        /// which is at most 4, so index i stays in range.
        /// </summary>
        protected override void PrepareCategory()
        {
            if (lastIndex == null)
                lastIndex = new int[4];

            // 0: app, 1:common, 2:gift
            string[] icons = new string[4] { Util.GetUnitIcon(), "fb_icon", "mystery-box", "img_friend_icon_add" };
            int[] iconSizes = new int[4] { 48, 42, 48, 50 };
            for (int i = 0; i < categoryCount; i++)
            {
                var comp = Owner.Category_Buttons[i].AddComponent<_FriendsCategory>();
                comp.SetOwner(this);
                comp.mIndex = i;
                SetIcon(Owner.Category_Buttons[i], icons[i]);

                UISprite[] spr_icons = Owner.Category_Buttons[i].GetComponentsInChildren<UISprite>();
                foreach (var spr_icon in spr_icons)
                {
                    // The add-friend icon is resized with the Ex variant and the others with the
                    // plain one; only child sprites named "icon" are touched.
                    if (icons[i] == "img_friend_icon_add" && spr_icon.name == "icon" )
                    {
                        Util.ResizeFixedSizeSpriteEx(spr_icon, Vector3.one * iconSizes[i]);
                        Vector3 pos = spr_icon.transform.localPosition;
                        spr_icon.transform.localPosition = pos;
                    }
                    else if (spr_icon.name == "icon")
                    {
                        Util.ResizeFixedSizeSprite(spr_icon, Vector3.one * iconSizes[i]);
                        Vector3 pos = spr_icon.transform.localPosition;
                        spr_icon.transform.localPosition = pos;
                    }
                }

            }

			// The gift tab (index 2) gets the hover sprite for every button state and a yellow
			// tint, marking it as highlighted. This runs only when there are at least three tabs,
			// so it is skipped in single-tab Help mode.
			if(2 < categoryCount)
			{
				UIImageButton gift_image_button = Owner.Category_Buttons[2].GetComponentsInChildren<UIImageButton>(true)[0];
				gift_image_button.normalSprite = "btn_category_Hover";
				gift_image_button.pressedSprite = "btn_category_Hover";
				gift_image_button.hoverSprite = "btn_category_Hover";
				
				UISprite spr = Owner.Category_Buttons[2].GetComponentsInChildren<UISprite>(true)[0];
				spr.spriteName = "btn_category_Hover";
				spr.color = Util.ColorGameYellow;
			}

            {
                // The invite tooltip prefab is added to the Facebook tab (button 1) only while the
                // current time is at or before this fixed cutoff and there are at least three
                // tabs.
                DateTime limitDateTime = new DateTime(2013, 03, 14);            // friend invite tooltip 노출 제한
                if (DateTime.Now <= limitDateTime)
                {
                    if (categoryCount >= 3)
                    {
                        if (Owner.Category_Buttons != null && Owner.Category_Buttons.Length > 2)
                        {
                            GameObject tooltip_friend = (GameObject)Resources.Load("Prefabs_UI/tooltip_invite_event");
                            if (tooltip_friend != null)
                            {
                                NGUITools.AddChild(Owner.Category_Buttons[1], tooltip_friend);
                            }
                        }
                    }
                }
            }

            // Restores the scroll position the starting category had when it was last saved.
            // lastIndex is always allocated at the top of this method, so the lookup cannot hit
            // null.
            startColumnIndex = lastIndex[startCategoryIndex];	// 각각의 카테고리가 보던 인덱스
        }

		/// <summary>
		/// Stores the current scroll position under the current category. Indices past the array
		/// length are ignored, and nothing happens before PrepareCategory has allocated the array.
		/// </summary>
		public void SaveLastIndex()
		{
			if (lastIndex != null){
				if(categoryIndex < lastIndex.Length){
					lastIndex[categoryIndex] = currentStartColumnIndex;
				}
			}
		}

        /// <summary>
        /// The Facebook tab shows the login panel only when Facebook is enabled and the user is not
        /// logged in. The fourth tab always shows the register-friend panel when it is empty; the
        /// other tabs show nothing.
        /// </summary>
        public override void ShowEmptyPanel()
        {
            if (FB.IsLoggedIn == false && ContentsConfig.enable_facebook && categoryIndex == 1)	// Facebook이 연동되지 않았다면 공개로그인 Panel 표시 
            {
                // 연동을 권장하는 팝업 보이기
                Owner.ShowFacebookLoginPanel();
            }
            else if (categoryIndex == 3)
            {
                Owner.ShowRegisterFriendPanel();
            }
        }

        /// <summary>
        /// Reloads registered friends, then requests the Facebook friend list if Facebook is
        /// enabled. If the request is still pending, it shows a loading indicator and waits frame
        /// by frame for at most 10 seconds of frame time (about 600 frames at 60 fps) before hiding
        /// it.
        /// </summary>
        public override IEnumerator CO_PrepareProductItems()
        {
			ExternalAPIModule.OrganizeRegisteredFriends ();

			// Facebook 연동이 허용된 경우
			if(ContentsConfig.enable_facebook)
			{
				yield return StartCoroutine(ExternalAPIModule.RequestFacebookFriends(false));
				
				
				if(ExternalAPIModule.IsWaitingFBFriendsResponse())
				{
					Util.ShowLoadingWait(true, LangConf.GetText("RetrievingFacebookFriends"));
					
					// 사용자 응답 대기
					float timeout = 10f;
					while(ExternalAPIModule.IsWaitingFBFriendsResponse() && timeout > 0)
					{
						timeout -= Time.deltaTime;
						yield return null;
					}
					
					Util.ShowLoadingWait(false);
				}
			}
        }

        /// <summary>
        /// GetProduct is an iterator, so nothing in it, including clearing friend_columns_, runs
        /// until the caller starts enumerating the result.
        /// </summary>
        protected override IEnumerable GetProduct(int _idx)
        {
			friend_columns_.Clear ();
			
            if (_idx == 0)		// GameFriends
            {
				ExternalFriendInfo[] appFriends = ExternalAPIModule.GetFriendInfo(true);

                // In Help mode only real app friends are listed. Normal mode also lists entries
                // whose neighbor data marks them as NPCs.
                if (mState == State.Help)
                {
                    foreach (ExternalFriendInfo efi in appFriends)		// Application 친구
                    {
                        if (efi.appfriend)
                        {
                            yield return efi;
                        }
                    }
                }
                else
                {
                    foreach (ExternalFriendInfo efi in appFriends)
                    {
                        if (efi.appfriend)		// Application 친구
                        {
                            yield return efi;
                        }
						else if(efi.mJsonNeighbor != null && efi.mJsonNeighbor.is_npc)	// USF NPC
						{
							yield return efi;
						}
                    }
                }
            }
            else if (_idx == 1)	// Facebook
            {
				// Guests get the Facebook list only when the server config enables guest Facebook
				// login; other users always get it.
				if(!Util.isGuestLogin() || (Util.isGuestLogin() && Util_ServerValue.IsEnableConfig("enable_guest_facebook_login", false)))
				{
					ExternalFriendInfo[] snsfriends = ExternalAPIModule.GetFriendInfo(false);
					// Friends with the app installed sort first, then by nickname. Example:
					// installed "Zed" sorts before not-installed "Amy", and two installed friends
					// sort by name. If either entry lacks Facebook data, only nicknames are
					// compared.
					Array.Sort(snsfriends, (r1, r2) => {
						if(r1.mJsonFriend != null && r2.mJsonFriend != null){
							if(r1.mJsonFriend.app_installed ==r2.mJsonFriend.app_installed)
								return r1.nickname.CompareTo(r2.nickname);
							else if(r2.mJsonFriend.app_installed)
							{
								return 1;
							}
							else
							{
								return -1;
							}
						}
						else
						{
							return r1.nickname.CompareTo(r2.nickname);
						}
					});
				
					// Skips any Facebook friend whose key already appears among app friends, and
					// any whose Facebook ID is already registered, so this tab only offers people
					// who can still be invited.
					ExternalFriendInfo[] appFriends = ExternalAPIModule.GetFriendInfo(true);
                    foreach (ExternalFriendInfo efi in snsfriends)
                    {
						bool found = false;
						foreach(ExternalFriendInfo efi_app in appFriends)
						{
							if(efi_app.key == efi.key)
							{
								found = true;
								break;
							}
						}
						
						if(found)
							continue;
						else if (ExternalAPIModule.IsRegisteredFriendByFBID(efi.key) == false)
                        {
							yield return efi;
                        }
                    }
				}
            }
            else if (_idx == 2)		// Gift
            {
                // Gift items are the "free-gifts" category's products, sorted by required fame
                // level ascending, with a missing level counted as 0. The indexer throws if the
                // category or any product id is missing from the metadata.
                JsonProductCategory mGiftCategory = Mode.meta.productCategories["free-gifts"];

                List<JsonProductType> sortpt = new List<JsonProductType>();
                foreach(string s in mGiftCategory.products)
                {
                    sortpt.Add(Mode.meta.productTypes[s]);
                }

                sortpt.Sort((jpt1, jpt2) =>
                {
                    int jpt1_level = jpt1.req_fame_level ?? 0;
                    int jpt2_level = jpt2.req_fame_level ?? 0;
                    return jpt1_level.CompareTo(jpt2_level);
                });


                foreach (JsonProductType jpt in sortpt)
                {
                    yield return jpt;
                }
            }
        }

		/// <summary>
		/// Saves the current category's scroll position before the dialog goes away. The gift menu
		/// is destroyed only while the GiftFriendsDialog tag is active, but the reference is
		/// cleared in either case.
		/// </summary>
		protected override void OnDisable()
        {
            base.OnDisable();
            SaveLastIndex();

			if(mGiftMenu != null)
			{
				if(ObjectTag.IsActive(ObjectType.Dialog, "GiftFriendsDialog"))
				{
					Destroy(mGiftMenu);
				}
				mGiftMenu = null;
			}
        }

		/// <summary>
		/// Hides the black background as a slide-down begins; OnSlideUp shows it again only once a
		/// slide-up has finished.
		/// </summary>
		void OnSlideDown(bool begin)
		{
			if(begin)
			{
				UIHelper.SetActive(Owner.BlackBG, false);
			}
		}
		
		void OnSlideUp(bool begin)
		{
			if(!begin)
			{
				UIHelper.SetActive(Owner.BlackBG, true);
			}
		}

        /// <summary>
        /// Creates a friend column on the grid at y = -5000, keeping the prefab's x and z. It is
        /// registered in friend_columns_ so the refresh methods can find it by key.
        /// </summary>
        private _friend_column AddColumn(GameObject _grid)
        {
			Vector3 v3 = Owner.FriendColumn_Prefab.transform.localPosition;
			
            GameObject column_ = Owner.AddPrefab(_grid, Owner.FriendColumn_Prefab, "friend_column");
			column_.transform.localPosition = new Vector3(v3.x, -5000, v3.z); 
            column_.transform.localScale = Vector3.one;

            _friend_column comp = column_.GetComponent<_friend_column>();
            friend_columns_.Add(comp);

            return comp;
        }

		// 친구 컬럼 추가시에 _idx 추가
        protected override GameObject AddColumn(int _idx, object _pt)
        {
            // Category 0 builds an in-game friend column, category 1 a Facebook invite column, and
            // every other index is treated as a gift product. _pt must be of the type that
            // category's GetProduct branch yields, or the cast throws.
            GameObject column_ = null;

			// 게임 친구
            if (_idx == 0)
            {
                ExternalFriendInfo efi = (ExternalFriendInfo)_pt;

                _friend_column comp = AddColumn(Owner.Products_Grid);
                comp.ExFriendInfo = efi;

                // Removes the script for the other mode before attaching the one for the current
                // mode, so the button carries only one click action: sending a help request in
                // Help mode, or visiting in Normal mode.
                if (mState == State.Help)
                {
                    // Button에 붙어있는 component를 제거
                    _VisitNeighbor[] visitNeighbors = comp.Button.mButton.GetComponents<_VisitNeighbor>();
                    foreach (_VisitNeighbor script in visitNeighbors)
                    {
                        Destroy(script);
                    }

                    var sendHelp = ClickHandler<FriendHandler>.AttachScript<_SendHelpRequest>(comp.Button.mButton, this);
                    sendHelp.mNeighborID = efi.key;
                }
                else
                {
                    // Button에 붙어있는 component를 제거
                    _SendHelpRequest[] sendHelpRequests = comp.Button.mButton.GetComponents<_SendHelpRequest>();
                    foreach (_SendHelpRequest script in sendHelpRequests)
                    {
                        Destroy(script);
                    }

                    var visit = ClickHandler<FriendHandler>.AttachScript<_VisitNeighbor>(comp.Button.mButton, this);
                    // The visit action also responds to a long touch.
                    visit.isLongTouchEnabled = true;
                    visit.mNeighborID = efi.key;
                }


                ObjectTag.Tagging(comp.gameObject, ObjectType.ListItem, TagName.ListItemTypeName(mDialogTagName, efi.key));
                
				column_ = comp.gameObject;

                // Friends with no neighbor data yet are queued for a batched neighbor lookup; when
                // the reply comes, the column is refreshed.
                if (efi.mJsonNeighbor == null)
                {
                    StartCoroutine(LoadNeighborInfo(efi.key));
                }
            }
			// Facebook 친구
            else if (_idx == 1)
            {
				ExternalFriendInfo efi = (ExternalFriendInfo)_pt;
				
                _friend_column comp = AddColumn(Owner.Products_Grid);
                comp.ExFriendInfo = efi;

                _InviteUnknown mInviteScript = ClickHandler<FriendHandler>.AttachScript<_InviteUnknown>(comp.Button.mButton, this);
                mInviteScript.mNeighborID = efi.key;

                ObjectTag.Tagging(comp.gameObject, ObjectType.ListItem, TagName.ListItemTypeName(mDialogTagName, efi.key));

                column_ = comp.gameObject;
            }
			// 선물
            else
            {
                JsonProductType jpt = (JsonProductType)_pt;
                ProductType pt = ProductTypes.Instance.GetById(jpt.id);

                // Gift columns use the base dialog column, not a friend column, so they are not
                // added to friend_columns_ and only RefreshAll's Owner.columns_ loop reaches them.
                _dialog_column comp = base.AddColumn(Owner.Products_Grid);
                ProductList.ResetShopProduct(comp, pt);
                comp.Cash.SetActive(false);
                // The tooltip script goes on the product button and the gift script on the normal
                // button; ResetColumn later looks them up on those same buttons.
                _TooltipGiftProduct tooltip_comp = comp.Product.Button.AddComponent<_TooltipGiftProduct>();
                UpdateGiftProduct(comp, tooltip_comp, jpt);

                _GiftProduct mGiftScript = comp.Normal.Button.AddComponent<_GiftProduct>();
                mGiftScript.mProductType = jpt;
                mGiftScript.column = comp;
                mGiftScript.SetOwner(this);

                column_ = comp.gameObject;
            }

            return column_;
        }

        /// <summary>
        /// Destroys the face icon and puts a new face prefab instance in its place, so a reused
        /// column shows no old friend's picture. The default and downloaded textures are moved to z
        /// = -10.
        /// </summary>
        private void RecreateFace(_friend_column comp)
        {
            Destroy(comp.Icon);
            comp.Icon = NGUITools.AddChild(comp.Panel_Button, WarcloudApp.BC.UI.FriendFacePrefab);
            comp.Icon.name = "00_Icon";

            friend_face face = comp.Icon.GetComponent<friend_face>();
            comp.FaceTexture = face.FaceTexture;
            if (comp.FaceTexture != null)
            {
                if (comp.FaceTexture.defaultSprite != null)
                    comp.FaceTexture.defaultSprite.transform.localPosition = new Vector3(0, 0, -10);
                if (comp.FaceTexture.wwwTexture != null)
                    comp.FaceTexture.wwwTexture.transform.localPosition = new Vector3(0, 0, -10);
            }
        }

        /// <summary>
        /// Reuses a column for a different item, keeping the scripts attached in AddColumn. Only
        /// the script for the current mode is looked up; if the button lacks it, neither the key
        /// nor the list-item tag is updated.
        /// </summary>
        protected override void ResetColumn(int _idx, object _pt, GameObject column)
        {
            if (_idx == 0)
            {
                ExternalFriendInfo efi = (ExternalFriendInfo)_pt;

                _friend_column comp = column.GetComponent<_friend_column>();

                RecreateFace(comp);

                comp.ExFriendInfo = efi;

                if (mState == State.Help)
                {
                    _SendHelpRequest script = comp.Button.mButton.GetComponent<_SendHelpRequest>();
                    if (script != null)
                    {
                        script.mNeighborID = efi.key;
                        
                        ObjectTag.Tagging(comp.gameObject, ObjectType.ListItem, TagName.ListItemTypeName(mDialogTagName, efi.key));
                    }
                }
                else
                {
                    _VisitNeighbor script = comp.Button.mButton.GetComponent<_VisitNeighbor>();
                    if (script != null)
                    {
                        script.mNeighborID = efi.key;
                        
                        ObjectTag.Tagging(comp.gameObject, ObjectType.ListItem, TagName.ListItemTypeName(mDialogTagName, efi.key));
                    }
                }
                
                // As in AddColumn, a recycled friend column with no neighbor data triggers a
                // queued lookup.
                if (efi.mJsonNeighbor == null)
                {
                    StartCoroutine(LoadNeighborInfo(efi.key));
                }
            }
            else if (_idx == 1)
            {
                ExternalFriendInfo efi = (ExternalFriendInfo)_pt;

                _friend_column comp = column.GetComponent<_friend_column>();

                RecreateFace(comp);

                comp.ExFriendInfo = efi;

                _InviteUnknown mInviteScript = comp.Button.mButton.GetComponent<_InviteUnknown>();
                if (mInviteScript != null)
                {
                    mInviteScript.mNeighborID = efi.key;
                    
                    ObjectTag.Tagging(comp.gameObject, ObjectType.ListItem, TagName.ListItemTypeName(mDialogTagName, efi.key));
                }
            }
            else
            {
                JsonProductType jpt = (JsonProductType)_pt;
                ProductType pt = ProductTypes.Instance.GetById(jpt.id);

                _dialog_column comp = column.GetComponent<_dialog_column>();
                ProductList.ResetShopProduct(comp, pt);
                comp.Cash.SetActive(false);
                _TooltipGiftProduct comp_tooltip = comp.Product.Button.GetComponent<_TooltipGiftProduct>();
                UpdateGiftProduct(comp, comp_tooltip, jpt);

                // The gift script's product and column are updated only when a tooltip script was
                // found on the product button.
                if (comp_tooltip != null)
                {
                    _GiftProduct mGiftScript = comp.Normal.Button.GetComponent<_GiftProduct>();
                    mGiftScript.mProductType = jpt;
                    mGiftScript.column = comp;
                    mGiftScript.SetOwner(this);
                }
            }
        }

        /// <summary>
        /// Locks the send button when the player's fame level is below the product's requirement.
        /// Example: requirement 5 and player level 3 disable the button and show the lock with
        /// level 5; a missing requirement counts as 0 and never locks.
        /// </summary>
        private void UpdateGiftProduct(_dialog_column comp, _TooltipGiftProduct comp_tooltip, JsonProductType jpt)
        {
            if (DebugHelper.enableLog) { Debug.LogWarning("Fame Level : " + jpt.req_fame_level); }
            int fame_level = jpt.req_fame_level ?? 0;

            if (comp_tooltip != null)
            {
                comp_tooltip.productType = Mode.meta.productTypes[jpt.id];
                comp_tooltip.SetOwner(this);
                comp_tooltip.fame_level = fame_level;
            }

            if (Mode.abs_me.force.fame_level < fame_level)
            {
                comp.SetDisableButton(LangConf.GetText("text_send_gift"));
                comp.Lock.SetActive(true);
                comp.Lock.NeedLevel.SetActive(true);
                comp.Lock.NeedLevel.label_.text = string.Format(LangConf.GetText("text_item_require_famelevel"), fame_level);
            }
            else
            {
                comp.SetNormalButton(LangConf.GetText("text_send_gift"));
            }
        }
        #endregion

        void Update()
        {
        }

        /// <summary>
        /// Refreshes every friend column, then resets each base dialog column, whose ownerData must
        /// hold a ProductType.
        /// </summary>
        public void RefreshAll()
        {
            foreach (_friend_column column in friend_columns_)
            {
                if (column != null)
                    column.Refresh();
            }

            foreach (_dialog_column column in Owner.columns_)
            {
                if (column != null)
                {
                    ProductList.ResetShopProduct(column, (ProductType)column.ownerData, true);
                }
            }
        }

        /// <summary>
        /// Refreshes only the first column whose friend key matches; a missing key does nothing.
        /// </summary>
        public void RefreshFriendColumn(string key)
        {
			if (DebugHelper.enableLog) { Debug.Log("Refresh Friend Column : " + key); }

            foreach (_friend_column column in friend_columns_)
            {
                if (column != null && key == column.ExFriendInfo.key)
                {
                    if (DebugHelper.enableLog) { Debug.Log("Refresh Friend Column complete : " + key); }
                    column.Refresh();

                    return;
                }
            }
        }

        public void RefreshFriendColumnByFBID(string fbid)
        {
            foreach (_friend_column column in friend_columns_)
            {
                if (column != null && fbid == column.ExFriendInfo.facebook_id)
                {
                    column.Refresh();
                    return;
                }
            }
        }

        /// <summary>
        /// Stops after the first column whose Facebook ID is in the list, so at most one column is
        /// refreshed per call.
        /// </summary>
        public void RefreshFriendColumnByFBID(List<string> fbids)
        {
            foreach (_friend_column column in friend_columns_)
            {
                if (column != null && fbids.Contains(column.ExFriendInfo.facebook_id))
                {
                    column.Refresh();
                    return;
                }
            }

        }

        /// <summary>
        /// Instead of a full refresh, it only replaces the first matching column's button text with
        /// the ceasefire label.
        /// </summary>
        public void RefreshFriendColumnAsCeaseFire(string key)
        {
            if (DebugHelper.enableLog) { Debug.Log("Refresh Friend Column : " + key); }

            foreach (_friend_column column in friend_columns_)
            {
                if (column != null && key == column.ExFriendInfo.key)
                {
                    if (DebugHelper.enableLog) { Debug.Log("Refresh Friend Column complete : " + key); }
                    column.SetButtonText(LangConf.GetText("text_player_in_ceasefire"));

                    return;
                }
            }
        }

        /// <summary>
        /// Runs only for keys in the player's neighbor map. A neighbor of the same nationality gets
        /// a supply; any other gets a bomb, and the notification text follows the same choice.
        /// </summary>
        public void QuickSupport(string neighborID)
        {
            JsonNeighbor mVisitNeighbor;

            if (Mode.abs_me.neighbors.TryGetValue(neighborID, out mVisitNeighbor))
            {
                Util.ShowLoadingWait(true);

                bool isHelp = (mVisitNeighbor.nationality == Mode.nationality);
                string helpKey = (isHelp ? "text_notification_support_help_desc" : "text_notification_support_attack_desc");
                string type = (isHelp ? "quick-supply" : "quick-bomb");
                SendSupport mRequest = new SendSupport(neighborID, type, string.Empty);
                Util.RPC_Send(mRequest, new RPCHandlers(
                delegate(object req, RPCClient client)
                {
                    var r = (SendSupport)req;
                    try
                    {
                        Helper.Net.update_force(r.response.force);
                        Helper.Net.update_reward(r.response.reward, WarcloudApp.BC.UI.Menu);
                        Helper.Net.update_neighbor(r.response.neighbor, true);

                        // Exceptions while applying the reply are only logged, so the notification
                        // below is still shown and the loading indicator is still hidden.
                        RefreshFriendColumn(neighborID);
                    }
                    catch (Exception e)
                    {
                        if (DebugHelper.enableLog) { Debug.LogWarning(e); }
                    }

                    string txt_notification = LangConf.GetText("text_notification_neighbor");
                    string txt_desc = string.Format(LangConf.GetText(helpKey), UIHelper.GetNeighborName(neighborID));

                    Util.AddNotification(txt_notification, txt_desc);
                    Util.ShowLoadingWait(false);
                },
                delegate(object req, RPCClient client)
                {
                    // On failure the loading indicator is hidden, with no message and no column
                    // refresh.
                    Util.ShowLoadingWait(false);
                }));
            }
        }

        /// <summary>
        /// Shows the loading scene before the request is sent, so both callbacks are responsible
        /// for taking it down on error.
        /// </summary>
        public void VisitNeighbor(string _neighborid)
        {
            string nickname = UIHelper.GetNeighborName(_neighborid);
            string text = string.Format( LangConf.GetText("txt_loading_friend_visit"), nickname );
            Util.ShowLoadingWait(true);
			WarcloudApp.Main.Script.ShowLoadingSceneToBasecamp(text);
            GetNeighbor mRequest = new GetNeighbor(_neighborid);
            Util.RPC_Send(mRequest, new RPCHandlers(
            delegate(object req, RPCClient client)
            {
                var r = (GetNeighbor)req;
                // A reply without buildings or units is treated as not found: the loading panel
                // fades out, an error message is shown, and the basecamp is left unchanged.
                if (r.response.buildings == null || r.response.units == null)
                {
                    Util.ShowLoadingWait(false);
                    WarcloudApp.Main.Script.FadeOutLoadingPanel();
                    string errorMsg = string.Format( LangConf.GetText("text_neighbor_info_not_found") , nickname );
                    Util.ShowMessageBox(errorMsg);
                    return;
                }

                // A failure while updating the player's own force is only logged and does not stop
                // the switch to the neighbor's basecamp.
                try
                {
                    Helper.Net.update_force(r.response.my_force);
                }
                catch (Exception e)
                {
                    if (DebugHelper.enableLog) { Debug.LogWarning(e); }
                }

                // If switching to the neighbor's basecamp throws, the basecamp is reloaded with
                // true instead.
                try
                {
                    Mode.SetNeighborBasecamp();
                    Mode.SetJsonNeighbor(r.response.my_neighbor);

					WarcloudApp.Main.Script.ReloadBasecamp();

                    Util.StartCoroutine(Helper.Net.Complete_Neighbor(r));
                    Util.ShowLoadingWait(false);
                }
                catch (Exception e)
                {
                    if (DebugHelper.enableLog) { Debug.LogWarning(e); }
                    Helper.View.ReloadBasecamp(true);
                    Util.ShowLoadingWait(false);
                }
            },
            delegate(object req, RPCClient client)
            {
                Util.ShowLoadingWait(false);
                WarcloudApp.Main.Script.FadeOutLoadingPanel();
                string errorMsg = string.Format(LangConf.GetText("text_neighbor_info_not_found"), nickname);
                Util.ShowMessageBox(errorMsg);
            }));
        }
		
		/// <summary>
		/// Empties both static sets, so every key not in the neighbor map is eligible for lookup
		/// again.
		/// </summary>
		public static void ResetSearchedNeighbors()
		{
			searchedNeighbors.Clear();
			neighborsInCeaseFire.Clear();
		}

        /// <summary>
        /// Queues a key unless it is already a known neighbor, already searched, in ceasefire or
        /// already queued, so each key is queued at most once.
        /// </summary>
        private void AddWaitNeighbor(string _key)
        {
            if (Mode.abs_me.neighbors.ContainsKey(_key))
                return;

            if (CheckNeighborSearched(_key)) return;
            if (CheckNeighborInCeaseFire(_key)) return;

            foreach (string key in waitNeighbors)
            {
                if (key == _key)
                    return;
            }

            waitNeighbors.Add(_key);

            // Requests with more than 20 neighbours failed in testing, so the queue is capped at
            // 20. When the cap is exceeded the oldest keys are dropped first, e.g. 23 queued keys
            // lose indices 0 to 2. Dropped keys are queued again the next time their column needs
            // loading.
            int mLimitCount = 20;// 테스트상 20까지는 처리, 그 이상은 CommandRunner Error가 발생합니다. (응답지연=Timeout상황으로 예상)
            if (mLimitCount < waitNeighbors.Count)
            {
                int remove_index = waitNeighbors.Count - mLimitCount;
                waitNeighbors.RemoveRange(0, remove_index);
            }
        }

		/// <summary>
		/// Also counts keys already in the player's neighbor map as searched; the map is checked
		/// only when it and the player data exist.
		/// </summary>
		public static bool CheckNeighborSearched(string _key)
		{
			if (searchedNeighbors.Contains(_key))
				return true;

			if (Mode.abs_me != null && Mode.abs_me.neighbors != null && Mode.abs_me.neighbors.ContainsKey(_key))
				return true;

			return false;
		}

		/// <summary>
		/// True only for keys a previous GetNeighbors reply left out.
		/// </summary>
		public static bool CheckNeighborInCeaseFire(string _key)
		{
			if (neighborsInCeaseFire.Contains(_key))
				return true;

			return false;
		}

        /// <summary>
        /// Logs the key as a warning on every call, even when it is already recorded.
        /// </summary>
        private static void AddNeighborSearched(string _key)
        {
            Debug.LogWarning(_key);
            if (searchedNeighbors.Contains(_key))
                return;

            searchedNeighbors.Add(_key);
            neighborsInCeaseFire.Remove(_key);
        }

		private void AddNeighborInCeaseFire(string _key)
		{
			if (neighborsInCeaseFire.Contains(_key))
				return;

			neighborsInCeaseFire.Add(_key);
            searchedNeighbors.Remove(_key);
		}

        /// <summary>
        /// Queues the key, if one is given, then returns at once if a request is already in flight
        /// or the queue is empty. Otherwise it waits half a second so keys from columns built in
        /// the same pass join the same batch, and then sends one GetNeighbors request.
        /// </summary>
        private IEnumerator LoadNeighborInfo(string _key)
        {
            // searchedNeighbors Update
            if (!string.IsNullOrEmpty(_key))
            {
                if (DebugHelper.enableLog) { Debug.Log("<<<<<<<<<<<< " + _key); }
                AddWaitNeighbor(_key);			
            }

            if (while_loading_neighbor)
                yield break;
			
            if (waitNeighbors.Count <= 0)
                yield break;

            // The flag is set before the wait, so calls made during the wait only add their keys.
            // Those keys are included because the snapshot below is taken after the wait.
            while_loading_neighbor = true;



            // ready request
            yield return new WaitForSeconds(0.5f);
            // Copies only keys still unresolved, since earlier replies may have resolved some
            // queued keys. The queue itself is not trimmed here.
            List<string> local_waits = new List<string>();
            foreach (string s in waitNeighbors)
            {
				if(!CheckNeighborSearched(s) && !CheckNeighborInCeaseFire(s))
                	local_waits.Add(s);
                if (DebugHelper.enableLog) { Debug.Log("Try Load NeighborInfo : " + s); }
            }

			// With every queued key already resolved, the guard is released and nothing is sent.
			if (local_waits.Count <= 0)
            {
                while_loading_neighbor = false;
				yield break;
			}

            GetNeighbors snd = new GetNeighbors(local_waits.ToArray());
            // The same key list travels with the request, so the success callback can tell which
            // requested keys got no neighbor back.
            snd._target = local_waits;
            Util.RPC_Send(snd, new RPCHandlers(
            delegate(object req, RPCClient client)
            {
                // The guard is cleared first so the restart at the end of this callback can send
                // another batch.
                while_loading_neighbor = false;
                
                GetNeighbors r = (GetNeighbors)req;
                var my = r.response;
                var dest = (List<string>)r._target;
                try
                {
                    if (r.response.neighbors != null)
                    {
                        foreach (JsonNeighbor neighbor in r.response.neighbors)
                        {
                            if (neighbor != null)
                            {
                                RefreshFriendColumn(neighbor.id);
                                AddNeighborSearched(neighbor.id);
                                // Each returned neighbor is refreshed, recorded as searched and
                                // removed from the pending list; whatever is left was not
                                // returned.
                                dest.Remove(neighbor.id);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (DebugHelper.enableLog) { Debug.LogWarning(e); }
                }
                try
                {
					// Example: a request for a, b and c that returns a and c leaves b, which is
					// marked as in ceasefire and has its button text changed.
					foreach (string s in dest)
                    {
						AddNeighborInCeaseFire(s);
						RefreshFriendColumnAsCeaseFire(s);
                    }
                }
                catch (Exception e)
                {
                	if (DebugHelper.enableLog) { Debug.LogWarning(e); }
                }
                
                try
                {
                    // Restarts with no new key to pick up anything queued while this request was
                    // in flight. If every queued key is resolved, the snapshot is empty and the
                    // coroutine ends.
                    StartCoroutine(LoadNeighborInfo(string.Empty));
                }
                catch (Exception e) { if (DebugHelper.enableLog) { Debug.LogWarning(e); } }
            },
            delegate(object req, RPCClient client)
            {
                // On failure only the guard is released. The keys stay unresolved in the queue and
                // are sent again the next time LoadNeighborInfo gets past its checks.
                while_loading_neighbor = false;
            }));

            yield return null;
        }

        #region 데이터 갱신 함수

        /// <summary>
        /// 컬럼을 갱신합니다.
        /// </summary>
        public void RefreshProducts()
        {
            StartCoroutine(CO_RefreshProducts());
        }

        /// <summary>
        /// Same wait as CO_PrepareProductItems, but it requests with true, skips the
        /// Facebook-enabled check and rebuilds the products once the wait ends or times out.
        /// </summary>
        IEnumerator CO_RefreshFriends()
        {
			// 등록한 facebook 친구들 다시 가져옴
			ExternalAPIModule.OrganizeRegisteredFriends();

            // Facebook 정보 refresh
            yield return StartCoroutine(ExternalAPIModule.RequestFacebookFriends(true));
            if (ExternalAPIModule.IsWaitingFBFriendsResponse())
            {
                Util.ShowLoadingWait(true, LangConf.GetText("RetrievingFacebookFriends"));

                // 사용자 응답 대기
                float timeout = 10f;
                while (ExternalAPIModule.IsWaitingFBFriendsResponse() && timeout > 0)
                {
                    timeout -= Time.deltaTime;
                    yield return null;
                }

                Util.ShowLoadingWait(false);
            }

            yield return StartCoroutine(CO_RefreshProducts());
        }
        #endregion

    }
}
