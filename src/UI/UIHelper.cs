/*
 * Serializable wrappers pair an inspector-assigned GameObject with its NGUI component, with
 * composites built from them, a static sprite helper and click-handler base components. The cached
 * component fields are hidden from the inspector and filled only by Sync, so Sync must run before
 * any setter or getter that uses them. MixedSprite shows either an NGUI UISprite or a tk2dSprite
 * at a time and resizes against scales captured on its first Sync. ClickHandler<T> tracks press,
 * drag and hold time to tell an ordinary click from a long touch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace UI
{
	[System.Serializable]
	public class PanelObject
	{
		public GameObject panelObject;
		
		[HideInInspector]
		public UIPanel panel_;

		
		/// <summary>
		/// Caches the UIPanel; if the object has none, panel_ stays null.
		/// </summary>
		public void Sync()
		{
			panel_ = panelObject.GetComponent<UIPanel>();
		}
		
		public void SetActive(bool state)
		{
			UIHelper.SetActive(panelObject, state);
		}
	}
	
	[System.Serializable]
	public class GridObject
	{
		public GameObject gridObject;
		
		[HideInInspector]
		public UIGrid grid_;
		
		
		public void Sync()
		{
			grid_ = gridObject.GetComponent<UIGrid>();
		}
		
		public void SetActive(bool state)
		{
			UIHelper.SetActive(gridObject, state);
		}
		
		/// <summary>
		/// Uses grid_, so Sync must have run; finds the nearest UIDraggablePanel among the grid's
		/// parents and forces each scroll bar it has to refresh.
		/// </summary>
		public void UpdateScrollBar()
		{
			UIDraggablePanel par = NGUITools.FindInParents<UIDraggablePanel>(grid_.gameObject);
			if (par != null)
			{
				if (par.horizontalScrollBar != null)
				{
					par.horizontalScrollBar.ForceUpdate();
				}
				if (par.verticalScrollBar != null)
				{
					par.verticalScrollBar.ForceUpdate();
				}
			}
		}
	}
	
	[System.Serializable]
	public class LabelObject
	{
		public GameObject labelObject;
		
		[HideInInspector]
		public UILabel label_;
		
		/// <summary>
		/// Captured by Sync, so calling Sync again after the label has moved overwrites the
		/// position ResetToOrigPos restores.
		/// </summary>
		Vector3 origPos;
		
		
		public void Sync()
		{
			label_ = labelObject.GetComponent<UILabel>();
			origPos = labelObject.transform.localPosition;
		}
		
		public void SetActive(bool state)
		{
			UIHelper.SetActive(labelObject, state);
		}
		
		public void SetValue(string _str)
		{
			label_.text = _str;
		}
		
		public string GetValue()
		{
			return label_.text;
		}
		
		public void ResetToOrigPos()
		{
			labelObject.transform.localPosition = origPos;
		}
	}
	
	[System.Serializable]
	public class SpriteObject
	{
		public GameObject spriteObject;
		
		[HideInInspector]
		public UISprite sprite_;
		
		public void Sync()
		{
			sprite_ = spriteObject.GetComponent<UISprite>();
		}
		
		public void SetActive(bool state)
		{
			UIHelper.SetActive(spriteObject, state);
		}
		
		/// <summary>
		/// Hides the object only when the name equals string.Empty; a null name leaves it active.
		/// The name is assigned even when hidden.
		/// </summary>
		public void SetValue(string _image)  {
			UIHelper.SetActive(spriteObject, string.Empty != _image);
			sprite_.spriteName = _image;
			sprite_.MarkAsChanged();
		}
	}

	[System.Serializable]
	public class MixedSprite
	{
		public UISprite nsprite;
		public tk2dSprite tsprite;
		public Vector3 orgNSpriteScale;
		/// <summary>
		/// Captured once in Sync together with orgNSpriteScale as the baseline that every resize
		/// measures against.
		/// </summary>
		Vector3 orgTSpriteScale;
		Vector3 orgTSpritePos;
		/// <summary>
		/// Makes Sync run its body once, so later resizes never overwrite the captured baseline;
		/// the first call also hides the tk2d sprite.
		/// </summary>
		bool sync;
		public float extraScale = 1.0f;

		public void Sync() {
			if(! sync){
				orgNSpriteScale = nsprite.transform.localScale;
				orgTSpriteScale = tsprite.scale;
				orgTSpritePos = tsprite.transform.localPosition;
				UIHelper.SetActive(tsprite.gameObject, false);
				sync = true;
			}
		}
		public void SetActive(bool state)
		{
			UIHelper.SetActive(nsprite.gameObject, state);
			UIHelper.SetActive(tsprite.gameObject, state);
		}
		/// <summary>
		/// Reads from the tk2d sprite while it is active in the hierarchy, else from the NGUI
		/// sprite; writing sets both.
		/// </summary>
		public Color color {
			get{
				if(tsprite.gameObject.activeInHierarchy){
					return tsprite.color;
				}else{
					return nsprite.color;
				}
			}
			set{
				nsprite.color = value;
				tsprite.color = value;
			}
		}
		/// <summary>
		/// Null or empty hides the NGUI sprite, and the tk2d sprite is hidden either way. The
		/// target size scales every component, e.g. baseline (40,40,1) with extraScale 1.5 gives
		/// (60,60,1.5).
		/// </summary>
		public void SetSprite(string _image)  {
			Sync();
			bool active = ! string.IsNullOrEmpty(_image);
			UIHelper.SetActive(nsprite.gameObject, active);
			UIHelper.SetActive(tsprite.gameObject, false);
			if(active){
				nsprite.spriteName = _image;
				Util.ResizeFixedSizeSprite(nsprite, orgNSpriteScale * extraScale);
			}
		}
		/// <summary>
		/// Copies the collection and sprite id from another tk2dSprite, then fits it using both
		/// baseline scales and the baseline position.
		/// </summary>
		public void SetTSprite(tk2dSprite _spr) {
			Sync();
			UIHelper.SetActive(nsprite.gameObject, false);
			UIHelper.SetActive(tsprite.gameObject, true);
			tsprite.SwitchCollectionAndSprite(_spr.collection, _spr.spriteId);
			Util.ResizeFixedSizeSprite(tsprite, orgTSpriteScale, orgNSpriteScale, orgTSpritePos);
		}
		public void SetTSprite(string spriteName) {
			Sync();
			UIHelper.SetActive(nsprite.gameObject, false);
			UIHelper.SetActive(tsprite.gameObject, true);
			// The name is looked up in the tk2d sprite's current collection.
			tsprite.spriteId = tsprite.GetSpriteIdByName(spriteName);
			Util.ResizeFixedSizeSprite(tsprite, orgTSpriteScale, orgNSpriteScale, orgTSpritePos);
		}
		public void SetBuildingSprite(string _image) {
			SetBuildingSprite(_image, string.Empty);
		}
		/// <summary>
		/// Acts only while the tk2d sprite is showing. A spriteScale of zero or less counts as 1.0.
		/// Parts are applied for the maximum upgrade level, then the sprite is resized, then the
		/// parts are resized, in that order.
		/// </summary>
		public void AttachBuildingSpriteParts(JsonBuildingType jbt) {
			if(tsprite.gameObject.activeInHierarchy){
				float sizeRatio = jbt.spriteScale;
				if(sizeRatio <= 0){
					sizeRatio = 1.0f;
				}
				int lv = jbt.max_upgrade_level;
				BuildingControl.ApplyBuildingParts(tsprite, lv, jbt);
				ResizeFixedSizeTSprite(sizeRatio);
				BuildingControl.ResizeBuildingParts(tsprite);
			}
		}
		/// <summary>
		/// Dispatch order: unit sprites first, then the two auto names on the basecamp atlas, then
		/// building sprites drawn in tk2d with the color, else a plain NGUI sprite on whatever
		/// atlas is set.
		/// </summary>
		public void SetBuildingSprite(string _image, string color) {
			Sync();
			if(Util.IsUnitSprite(_image)){
				SetUnitSprite(_image);
			}else if(_image == "auto-30" || _image == "auto-100"){
				UIHelper.SetActive(nsprite.gameObject, true);
				UIHelper.SetActive(tsprite.gameObject, false);
				nsprite.atlas = WarcloudApp.Main.Script.atlasBasecamp;
				SetSprite(_image);
			}else if(Util.IsBuildingSprite(_image)){
				bool active = !string.IsNullOrEmpty(_image);
				UIHelper.SetActive(nsprite.gameObject, false);
				UIHelper.SetActive(tsprite.gameObject, active);
				if(active){
					Util.SetBuildingSprite(tsprite, _image, color);
					Util.ResizeFixedSizeSprite(tsprite, orgTSpriteScale, orgNSpriteScale, orgTSpritePos);
				}
			}else{
				SetSprite(_image);
			}
		}
		/// <summary>
		/// The ratio scales only the NGUI baseline that serves as the target size, e.g. 2.0 doubles
		/// it.
		/// </summary>
		public void ResizeFixedSizeTSprite(float sizeRatio) {
			Util.ResizeFixedSizeSprite(tsprite, orgTSpriteScale, orgNSpriteScale * sizeRatio, orgTSpritePos);
		}
		/// <summary>
		/// Infantry uses an NGUI sprite from the building atlas named by the unit's meta data; an
		/// infantry type missing from the meta data leaves the display unchanged. Other categories
		/// are drawn in tk2d.
		/// </summary>
		public void SetUnitSprite(string unit_type) {
			Sync();
			if(Util.GetUnitCategory(unit_type) == "infantry"){
				JsonUnitType jut;
				if(Mode.meta.unitTypes.TryGetValue(unit_type, out jut)){
					nsprite.atlas = WarcloudApp.Main.Script.atlasBuilding;
					SetSprite(jut.sprite);
				}
			}else{
				bool active = !string.IsNullOrEmpty(unit_type);
				UIHelper.SetActive(nsprite.gameObject, false);
				UIHelper.SetActive(tsprite.gameObject, active);
				if(active){
					string type = Util.GetUnitCategory(unit_type);
					Util.SetUnitSprite(tsprite, unit_type, type);
					Util.ResizeFixedSizeSprite(tsprite, orgTSpriteScale, orgNSpriteScale, orgTSpritePos);
				}
			}
		}
		public void SetBasecampSprite(string spritename){
			Sync();
			nsprite.atlas = WarcloudApp.Main.Script.atlasBasecamp;
			SetSprite(spritename);
		}
		/// <summary>
		/// Applies to whichever sprite is active, checking the NGUI one first; if neither is active
		/// nothing changes.
		/// </summary>
		public void SetAlpha(float alpha){
			if(nsprite.gameObject.activeInHierarchy){
				nsprite.alpha = alpha;
			}else if(tsprite.gameObject.activeInHierarchy){
				Color color = tsprite.color;
				color.a = alpha;
				tsprite.color = color;
			}
		}
	}

	[System.Serializable]
	public class SlicedSpriteObject
	{
		public GameObject sspriteObject;
		
		[HideInInspector]
		public UISlicedSprite ssprite_;
		
		public void Sync()
		{
			ssprite_ = sspriteObject.GetComponent<UISlicedSprite>();
		}
		
		public void SetActive(bool state)
		{
			UIHelper.SetActive(sspriteObject, state);
		}
		
		/// <summary>
		/// Same rule as SpriteObject: only string.Empty hides the object.
		/// </summary>
		public void SetValue(string _image)  {
			UIHelper.SetActive(sspriteObject, string.Empty != _image);
			ssprite_.spriteName = _image;
			ssprite_.MarkAsChanged();
		}
	}
	
	[System.Serializable]
	public class SliderObject
	{
		public GameObject sliderObject;
		
		[HideInInspector]
		public UISlider slider_;
		
		public void Sync()
		{
			slider_ = sliderObject.GetComponent<UISlider>();
		}
		
		public void SetActive(bool state)
		{
			UIHelper.SetActive(sliderObject, state);
		}
		
		public void SetValue(float _val) {
			slider_.sliderValue = _val;
		}
	}
	
	[System.Serializable]
	public class CheckboxObject
	{
		public GameObject checkboxObject;
		
		[HideInInspector]
		public UICheckbox checkbox_;
		
		public void Sync()
		{
			checkbox_ = checkboxObject.GetComponent<UICheckbox>();
		}
		
		public void SetActive(bool state)
		{
			UIHelper.SetActive(checkboxObject, state);
		}
		
		public bool GetValue() {
			return checkbox_.isChecked;
		}
	}
	
	[System.Serializable]
	public class InputObject
	{
		public GameObject inputObject;
		
		[HideInInspector]
		public UIInput input_;
		
		public void Sync()
		{
			input_ = inputObject.GetComponent<UIInput>();
		}
		
		/// <summary>
		/// Uses NGUITools.SetActive directly, unlike the other wrappers, which go through
		/// UIHelper.SetActive.
		/// </summary>
		public void SetActive(bool state)
		{
			NGUITools.SetActive(inputObject, state);
		}
		
		public string GetValue() {
			return input_.text;
		}
		
		public void SetValue(string _s) {
			input_.text = _s;
		}
	}
	
	[System.Serializable]
	public class SpriteLabelObjects
	{
		
		public SpriteObject Sprite;
		
		public LabelObject Label;
		
		public void Sync()
		{
			// Both parts must have their objects assigned, since each Sync reads its own
			// component.
			Sprite.Sync();
			Label.Sync();
		}
		
		public void SetActive(bool state)
		{
			Sprite.SetActive(state);
			Label.SetActive(state);
		}
		
		public void SetValue(string _image, string _label)  {
			Sprite.SetValue(_image);
			Label.SetValue(_label);
		}
	}
	
	[System.Serializable]
	public class CheckboxLabelObject
	{
		public CheckboxObject Checkbox;
		
		public LabelObject Label;
		
		
		public void Sync()
		{
			Checkbox.Sync();
			Label.Sync();
		}
		
		public void SetActive(bool state)
		{
			Checkbox.SetActive(state);
			Label.SetActive(state);
		}
		
		public bool GetValue() {
			return Checkbox.GetValue();
		}
		
		public void SetValue(string _str)  {
			Label.SetValue(_str);
		}
	}
	
	[System.Serializable]
	public class SliderLabelObject
	{
		public SliderObject Slider;
		
		public LabelObject Label;
		
		
		public void Sync()
		{
			Slider.Sync();
			Label.Sync();
		}
		
		public void SetActive(bool state)
		{
			Slider.SetActive(state);
			Label.SetActive(state);
		}
		
		public void SetValue(string _str, float _val)  {
			Label.SetValue(_str);
			Slider.SetValue(_val);
		}
	}
	
	[System.Serializable]
	public class LabelButtonObjects
	{
		public GameObject Button;
		
		public LabelObject Label;
		
		
		/// <summary>
		/// Only the label caches a component; the button is a plain GameObject.
		/// </summary>
		public void Sync()
		{
			Label.Sync();
		}
		
		/// <summary>
		/// Toggles only the button object; the label is not toggled on its own.
		/// </summary>
		public void SetActive(bool state)
		{
			UIHelper.SetActive(Button, state);
		}
		
		public void SetValue(string _str)  {
			Label.SetValue(_str);
		}
	}

	[System.Serializable]
	public class SpriteButtonObject
	{
		public GameObject Button;
		
		public SpriteObject Sprite;
		
		public void Sync()
		{
			Sprite.Sync();
		}
		
		public void SetActive(bool state)
		{
			UIHelper.SetActive(Button, state);
			// Toggles the button and also its sprite object directly.
			Sprite.SetActive(state);
		}
		
		public void SetValue(string _image)  {
			Sprite.SetValue(_image);
		}
	}
	
	[System.Serializable]
	public class SpriteLabelButtonObjects
	{
		public GameObject Button;
		
		public SpriteObject Sprite;
		
		public LabelObject Label;
		
		
		public void Sync()
		{
			Sprite.Sync();
			Label.Sync();
		}
		
		public void SetActive(bool state)
		{
			UIHelper.SetActive(Button, state);
			Sprite.SetActive(state);
			Label.SetActive(state);
		}
		
		public void SetValue(string _image, string _str)  {
			Sprite.SetValue(_image);
			Label.SetValue(_str);
		}
	}

	
	

	public static class Common
	{
		/// <summary>
		/// Same hide rule for a bare UISprite: only string.Empty hides it.
		/// </summary>
		public static void SetValue(UISprite _uisprite, string _image)  {
			UIHelper.SetActive(_uisprite.gameObject, string.Empty != _image);
			_uisprite.spriteName = _image;
			_uisprite.MarkAsChanged();
		}
	}

	[System.Serializable]
	public class SpriteLabel
	{
		public UISprite mSprite;
		
		public UILabel mLabel;
		
		/// <summary>
		/// Not touched by either method of this class.
		/// </summary>
		public UISprite mDeco;
		
		
		public void SetActive(bool state)
		{
			NGUITools.SetActive(mSprite.gameObject, state);
			NGUITools.SetActive(mLabel.gameObject, state);
		}
		
		public void SetValue(string _image, string _label)  {
			Common.SetValue(mSprite, _image);
			mLabel.text = _label;
		}
	}
	
	[System.Serializable]
	public class LabelButton
	{
		public GameObject mButton;
		
		public UILabel mLabel;
		
		
		
		public void SetActive(bool state)
		{
			UIHelper.SetActive(mButton, state);
		}
		
		public void SetValue(string _str)  {
			mLabel.text = _str;
		}
		
	}
	
	[System.Serializable]
	public class SpriteButton
	{
		public GameObject mButton;
		
		public UISprite mSprite;
		

		public void SetActive(bool state)
		{
			UIHelper.SetActive(mButton, state);
			UIHelper.SetActive(mSprite.gameObject, state);
		}
		
		public void SetValue(string _image)  {
			Common.SetValue(mSprite, _image);
		}
	}

	
	[System.Serializable]
	public class SpriteLabelButton
	{
		public GameObject mButton;
		
		public UILabel mLabel;
		
		public UISprite mSprite;

		/// <summary>
		/// Toggles only the button; the label and sprite keep their own active state.
		/// </summary>
		public void SetActive(bool state)
		{
			UIHelper.SetActive(mButton, state);
		}
		
		public void SetValue(string _image, string _str)  {
			Common.SetValue(mSprite, _image);
			mLabel.text = _str;
		}
	}

	
	public abstract class ClickHandler : MonoBehaviour
	{
		/// <summary>
		/// Starts the coroutine through Util.StartCoroutine rather than on this component.
		/// </summary>
		void OnClick()
		{
			Util.StartCoroutine(TurnOnTarget());
		}
		
		protected abstract IEnumerator TurnOnTarget();
	}
	
	public abstract class ClickHandler<T> : MonoBehaviour
	{
		protected T owner_;
		
		public bool isLongTouchEnabled = false;
		/// <summary>
		/// -1 means no hold is being timed; Update checks for a positive value.
		/// </summary>
		private float btnPressedStartTime = -1f;
		private bool isInPressed = false;
		private bool isCanceledTouch = false;

		public void SetOwner(T _owner)
		{
			owner_ = _owner;
		}
		
		public T Owner
		{
			get { return owner_; }
		}
		
		/// <summary>
		/// One click is skipped after a long touch or a drag during the press; the flag is cleared
		/// after every click, so the following one fires.
		/// </summary>
		void OnClick()
		{
			if(! isCanceledTouch) {
				Util.StartCoroutine(OnClickTarget());
			}
			isCanceledTouch = false;
			
		}
		
		protected abstract IEnumerator OnClickTarget();
		
		/// <summary>
		/// With long touch off, nothing is tracked, so isInPressed stays false, drags never cancel,
		/// and every click fires. The start time is also stamped on release, but Update ignores it
		/// once isInPressed is false.
		/// </summary>
		void OnPress(bool isPressed){
			if(! isLongTouchEnabled) {
				return ;
			}
			
			if(isPressed){
				isCanceledTouch = false;
			}
			isInPressed = isPressed;
			btnPressedStartTime = Time.time;
		}
		
		/// <summary>
		/// Example: pressed at time 10.0 and held without dragging; on the first frame past 11.2
		/// the long touch fires once. The time is reset to -1 and the cancel flag set, so the
		/// OnClick on release is skipped.
		/// </summary>
		void Update(){
			if(isInPressed && btnPressedStartTime > 0f && Time.time - btnPressedStartTime > 1.2f && ! isCanceledTouch) {
				btnPressedStartTime = -1f;
				isCanceledTouch = true;
				Util.StartCoroutine(OnLongTouchTarget());
			}
		}
		
		protected virtual IEnumerator OnLongTouchTarget() {
			yield return null;
		}
		
		void OnDisable(){
		
		}
		
		/// <summary>
		/// A drag during a press cancels both the pending long touch and the click on release.
		/// </summary>
		void OnDrag(Vector2 delta){
			if(isInPressed){
				isCanceledTouch = true;
			}
		}
		
		/// <summary>
		/// Adds a new component on every call and sets its owner before returning it.
		/// </summary>
		public static TSCRIPT AttachScript<TSCRIPT>(GameObject _go, T _owner)
			where TSCRIPT : ClickHandler<T>
		{
			TSCRIPT script = _go.AddComponent<TSCRIPT>();
			script.SetOwner(_owner);
			return script;
		}
	}
}
