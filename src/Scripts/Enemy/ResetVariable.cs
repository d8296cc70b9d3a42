/*
 * A flag that clears itself: setting it true starts a one-shot thread-pool timer, so with
 * DelayTime 1.5 it clears after 1500 ms. Only the newest timer may clear the flag, and setting it
 * false disposes the current timer.
 */
using UnityEngine;

public class ResetVariable
{	
	System.Threading.Timer timer;

	bool set;
	float delayTime = 1f;
	
	public float DelayTime
	{
		get { return delayTime; }
		set { delayTime = value; }
	}
	
	public bool Set 
	{
		get { return set; }
		set {
			lock (this)
			{
				set = value;
				
				if (set) 
				{
					System.Threading.Timer own = null;
					System.Threading.TimerCallback timerDelegate = delegate (object state) 
					{
						lock (this)
						{
							//Only the latest timer clears the flag
							if (timer != own)
								return;
							Set = false;
							timer.Dispose ();
						}
					};

					own = timer = new System.Threading.Timer (timerDelegate, null, (int)(delayTime * 1000), System.Threading.Timeout.Infinite);
				} 
				else 
				{
					if(timer != null)
						timer.Dispose ();
				}
			}
		}
	}
}
