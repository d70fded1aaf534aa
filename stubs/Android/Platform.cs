// Stand-in for the phone's own APIs that the app's shared files call (Android views and animator
// settings, Firebase messaging, Java exceptions): a plain version of each, since there is no phone.
namespace Android.Views
{
    public class View
    {
        public ViewGroup? Parent { get; internal set; }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = [];

        public IReadOnlyList<View> Children => _children;

        public void AddView(View child)
        {
            child.Parent?.RemoveView(child);
            _children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View child)
        {
            if (_children.Remove(child))
                child.Parent = null;
        }
    }
}

namespace Android.Animation
{
    public static class ValueAnimator
    {
        /// <summary>The phone's animator duration scale is not zero (its developer setting).</summary>
        public static bool AnimatorsEnabled { get; set; } = true;

        public static bool AreAnimatorsEnabled() => AnimatorsEnabled;
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        public static FirebaseMessaging Instance { get; } = new();

        /// <summary>The token Firebase gave this phone; none until the phone has one.</summary>
        public string? Token { get; set; }

        public Task<string> GetToken() => Token is null
            ? throw new Java.Lang.IllegalStateException("Firebase has no token for this device.")
            : Task.FromResult(Token);
    }
}

namespace Java.Lang
{
    public class IllegalStateException(string message) : System.Exception(message);
}
