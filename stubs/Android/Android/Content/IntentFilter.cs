// Stand-in for Android's IntentFilter: the actions a receiver listens to.
using System.Collections.Generic;

namespace Android.Content
{
    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public void AddAction(string action) => _actions.Add(action);

        internal bool HasAction(string action) => _actions.Contains(action);
    }
}
