using UnityEngine;

public class Powerup {
	//Maximum uses before it will disappear
	public int maxUses;
	//The amount of time that the powerup is active
	public float maxTime;
	public float timeRemaining;
	protected Player associatedPlayer;
	
	protected bool active = false;
	//Getters and setters
	public bool Active {
		get { return active; }
		// Only a real change runs Activate or Deactivate, so setting the same value twice does
		// nothing.
		set { if (active != value) {
				active = value;
				if (active) {
					timeRemaining = maxTime;
					Activate();
				} else {
					timeRemaining = 0;
					Deactivate();
				}
			}
		}
	}
	//Default constructor
	public Powerup() { }
	
	//By default the powerup can be used one with a max time of 1
	public Powerup(Player p) { maxUses = 1; maxTime = 1; associatedPlayer = p; }
	
	//The actions or changes that are done upon activation of the powerup
	public virtual void Activate() {

	}
	
	//Runs the powerup active count down calls Deactivate when finished
	public void Run() {
		// Must be called each frame while active; Active goes false once time reaches zero or
		// below.
		timeRemaining -= Time.deltaTime;
		if (timeRemaining <= 0)
			Active = false;
	}
	
	//The actions or changes that are done upon deactivation of the powerup
	//Any cleanup for the changes done when it first was activated should occur here
	public virtual void Deactivate() {

	}
}
