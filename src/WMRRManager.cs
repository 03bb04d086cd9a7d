/// <summary>
/// The world's rule evaluation. The rules come with a sphere's level asset, which the bundles this
/// client gets do not carry, so there are none to evaluate: it keeps the pause state and logs the
/// requests.
/// </summary>
public class WMRRManager
{
	private static Log log = Log.GetLog(typeof(WMRRManager).FullName);

	private static WMRRManager instance;
	public static WMRRManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new WMRRManager();
			}
			return instance;
		}
	}

	private bool paused = false;

	public void PauseRuleEvaluations(bool pause)
	{
		paused = pause;
		log.Trace(pause ? "Rule evaluations paused" : "Rule evaluations resumed");
	}

	public void EvaluateAllOnce()
	{
		log.Trace("Evaluating all rules once" + (paused ? " (paused)" : string.Empty) + ": no rules");
	}
}
