/*
 * Lets a player's child trigger ask its parent Player to try reconnecting when it touches another
 * active, untethered player's trigger.
 */
using UnityEngine;

public class PlayerTrigger : MonoBehaviour {

	void OnTriggerEnter (Collider other) {
		if (other.tag == "PlayerTrigger" && !other.transform.parent.gameObject.GetComponent<Player>().Tethered && transform.parent.GetComponent<Player>().Active && other.transform.parent.GetComponent<Player>().Active) {
			transform.parent.GetComponent<Player>().TestReconnect(other.transform.parent.gameObject);
		}
	}
}
