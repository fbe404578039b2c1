/// <summary>
/// Pairs a one-object delegate with the argument to pass it.
/// </summary>
public delegate void LoomActionDelegate(object arg);
public class LoomAction
{
	public LoomActionDelegate Delegate;
	public object Arg;
}
