// Stand-in for java.util.Timer and TimerTask: Schedule runs the task once on a background
// thread after the delay in milliseconds.
namespace Java.Util
{
    public class Timer : Java.Lang.Object
    {
        public void Schedule(TimerTask task, long delay)
        {
            System.Threading.Tasks.Task.Delay(System.TimeSpan.FromMilliseconds(delay)).ContinueWith(_ => task.Run());
        }
    }

    public abstract class TimerTask : Java.Lang.Object
    {
        public abstract void Run();
    }
}
