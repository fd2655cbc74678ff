/*
 * The whole view tree is built once in the constructor: a white box holding the sign, title,
 * message and a button row, centred over a dimmed background. Each button's Clicked handler
 * carries its own DialogResult and passes it to OnDialogResultAvailable, which raises
 * DialogResultAvailable. Nothing here removes the dialog or its handlers.
 */
using System;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using Xamarin.Forms;
using Resx = MELTAZA.LANLEBEX.StandardControls.Localization.Resx.StandardControls;

namespace MELTAZA.LANLEBEX.StandardControls.Dialogs
{
    /// <summary>
    /// Message box over a dimmed page: an optional safety sign, title, message and up to three
    /// buttons. A button is shown only when it has a text; it answers Yes, No or Canceled. A light
    /// button is drawn as text only.
    /// </summary>
    public class OBLightDialog : ContentView, IOBDialog
    {
        public event DialogResultEventHandler DialogResultAvailable;

        public OBLightDialog(string title, string message, string cancelButtonText, string yesButtonText, string noButtonText,
            bool cancelButtonIsLight, bool yesButtonIsLight, bool noButtonIsLight, DialogMessageType dialogMessageType)
        {
            var box = new StackLayout { BackgroundColor = OBCorporateStandards.OboWhite, Padding = 20, Spacing = 10, Margin = 20, VerticalOptions = LayoutOptions.Center };

            string signText = null;
            // Orange is only the default colour, kept by Warning; every other signed type sets its
            // own.
            Color signColor = OBCorporateStandards.OboOrange;
            // Any message type other than these four leaves signText null, so no sign label is
            // added.
            switch (dialogMessageType)
            {
                case DialogMessageType.Danger:
                    signText = Resx.DangerSignText;
                    signColor = Color.Red;
                    break;
                case DialogMessageType.Warning:
                    signText = Resx.WarningSignText;
                    break;
                case DialogMessageType.Caution:
                    signText = Resx.CautionSignText;
                    signColor = Color.Yellow;
                    break;
                case DialogMessageType.Notice:
                    signText = Resx.NoticeSignText;
                    signColor = OBCorporateStandards.OboBlue;
                    break;
            }
            if (signText != null)
            {
                // Caution's yellow background gets black sign text; every other sign gets white
                // text.
                box.Children.Add(new OBLabel
                {
                    Text = signText,
                    BackgroundColor = signColor,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Type = dialogMessageType == DialogMessageType.Caution ? OBLabel.LabelType.SafetyDialogTitleTextBlack : OBLabel.LabelType.SafetyDialogTitleTextWhite
                });
            }

            // A null or empty title or message is left out rather than shown as a blank label.
            if (!string.IsNullOrEmpty(title))
                box.Children.Add(new OBLabel { Text = title, Type = OBLabel.LabelType.Headline, AutomationId = "Dialog_Title" });
            if (!string.IsNullOrEmpty(message))
                box.Children.Add(new OBLabel { Text = message, Type = OBLabel.LabelType.BodyText, AutomationId = "Dialog_Message" });

            // Buttons are added in the order No, Cancel, Yes and packed to the end, so with all
            // three texts Yes sits rightmost.
            var buttons = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };
            AddButton(buttons, noButtonText, noButtonIsLight, DialogResult.No, "Dialog_No");
            AddButton(buttons, cancelButtonText, cancelButtonIsLight, DialogResult.Canceled, "Dialog_Cancel");
            AddButton(buttons, yesButtonText, yesButtonIsLight, DialogResult.Yes, "Dialog_Yes");
            box.Children.Add(buttons);

            BackgroundColor = OBCorporateStandards.OboBusyBackground;
            Content = box;
        }

        private void AddButton(StackLayout buttons, string text, bool isLight, DialogResult result, string automationId)
        {
            // A null or empty text skips the button, so passing only yesButtonText gives a dialog
            // with a single button.
            if (string.IsNullOrEmpty(text))
                return;
            // The cast gives both branches the common Button type, so the lines that follow work
            // for either kind.
            Button button = isLight ? new OBTextButton() : (Button)new OBButton();
            button.Text = text;
            button.AutomationId = automationId;
            // The lambda captures this call's result, so each button reports its own answer, and
            // every click raises the event again.
            button.Clicked += (sender, e) => OnDialogResultAvailable(result);
            buttons.Children.Add(button);
        }

        public void OnDialogResultAvailable(DialogResult result)
        {
            DialogResultAvailable?.Invoke(result);
        }
    }
}
