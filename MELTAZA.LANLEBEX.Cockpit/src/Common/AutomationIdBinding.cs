/*
 * Maintains an attached string property that copies its value into an element's AutomationId, but
 * only while that AutomationId is still null and the new value is non-empty.
 */
using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit.Common
{
	public class AutomationIdBinding
	{
		public static readonly BindableProperty AutomationIdProperty = BindableProperty.CreateAttached("AutomationIdProperty",
	typeof(string),
	typeof(AutomationIdBinding),
	string.Empty, BindingMode.OneWay,
	propertyChanged: OnAutomationIdChanged);

		public static string GetAutomationId(BindableObject target)
	{
	return (string)target.GetValue(AutomationIdProperty);
	}

	public static void SetAutomationId(BindableObject target, string value)
	{
	target.SetValue(AutomationIdProperty, value);
	}

	static void OnAutomationIdChanged(BindableObject bindable, object oldValue, object newValue)
	{
		string str = newValue == null ? "" : newValue.ToString();
		var element = bindable as Element;
		// Because the copy happens only while AutomationId is null, later changes to the attached
		// value leave the first copied id in place.
		if(element != null &&
			element.AutomationId == null &&
			!String.IsNullOrEmpty(str))
		{
			element.AutomationId = str;
		}
	}
	}
}
