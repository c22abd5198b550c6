/*
 * Groups a progress slider and its label so both are shown or hidden together.
 */
using System;
using UnityEngine;


[Serializable]
public class _HudObjects {
    public UISlider Progress;
    public UILabel Label;

    public void SetActive( bool _state ){
		NGUITools.SetActive(Progress.gameObject, _state);
		NGUITools.SetActive(Label.gameObject, _state);
	}

}
