using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// Holds a page's Content and lays one popup view (a dialog) over it until it is dismissed.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class OBPopupLayout : RelativeLayout
    {
        private View content;
        private View popup;

        /// <summary>
        /// Fills the whole layout.
        /// </summary>
        public View Content
        {
            get => content;
            set
            {
                if (content != null)
                    Children.Remove(content);
                content = value;
                if (content != null)
                    Children.Add(content, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.RelativeToParent(parent => parent.Height));
            }
        }

        public bool IsPopupActive => popup != null;

        /// <summary>
        /// Runs once, after the popup shown now is dismissed.
        /// </summary>
        public Action AfterClosingAction { get; set; }

        /// <summary>
        /// A popup still shown is replaced by the new one.
        /// </summary>
        public void ShowPopup(View view, Constraint x, Constraint y, Constraint width, Constraint height)
        {
            if (popup != null)
                Children.Remove(popup);
            popup = view;
            Children.Add(view, x, y, width, height);
        }

        public void DismissPopup()
        {
            if (popup == null)
                return;
            Children.Remove(popup);
            popup = null;
            Action afterClosing = AfterClosingAction;
            AfterClosingAction = null;
            afterClosing?.Invoke();
        }
    }
}
