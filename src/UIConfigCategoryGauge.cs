/*
 * Shows a labelled slider and reports each slide to a callback.
 */
using UnityEngine;
using System;

public class UIConfigCategoryGauge : MonoBehaviour
{
	public UILabel lblCategory;
	public UILabel lblPercent;
	public UISlider gaugePercent;
	
	Action<float> slideAction;
	
	public void SetInfo(string title, Action<float> onSlideAction, float gaugeValue)
	{
		lblCategory.text = title;
		gaugePercent.value = gaugeValue;
		slideAction = onSlideAction;
	}
	
	public void OnGaugeSlide()
	{
		// Example: 0.057 rounds to 6 and shows 006%; 1 shows 100%.
		lblPercent.text = string.Format("{0:000}%", Mathf.RoundToInt( gaugePercent.value*100 ));
		if(slideAction != null) slideAction(gaugePercent.value);
	}
}
