using UnityEngine;

/// <summary>
/// Trails still die through the expiry timer that Bullet.Start starts.
/// </summary>
public class BulletTrail : Bullet
{
	/// <summary>
	/// Bullet trail overriden method - does not initiate self destruct because bullets and their particle offshoots travel in
	/// parallel heading, so death should not be initiated
	/// </summary>
	/// <param name="other">Trigger collider</param>
	protected override void OnTriggerEnter(Collider other)
	{
	}
}
