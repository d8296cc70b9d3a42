using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
	static Dictionary<string, GameObject> Start()
	{
		Game.Load("ADVENTURE");
		var level = Game.Tagged("LevelContainer")[0].GetComponent<Level>();
		level.paused = true;
		return level.spawnGroupsAllowed.SelectMany(g => g.GetComponent<SpawnGroup>().enemyTypes).Distinct().ToDictionary(e => e.name);
	}
	static GameObject Put(GameObject prefab, float x, float z) { return (GameObject)Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.identity); }
	static Animator Anim(GameObject e) { return e.GetComponent<Enemy>().GetModel().GetComponent<Animator>(); }
	static bool Held(GameObject e) { return Anim(e).GetFloat("Speed") == 1 && !Anim(e).triggers.Contains("Attack"); }
	static Vector3 At(string name) { return Game.Find(name).transform.position; }

	[Fact]
	public void EnemiesRoamChaseRamShootTrailExplodeAndLook()
	{
		var p = Start();
		// invincible players keep the tether whole for the Rammer alone to cut
		Game.Get<Player>("Player1").Invincible = Game.Get<Player>("Player2").Invincible = true;
		GameObject slimey = Put(p["Slimey"], -30, -18), chaser = Put(p["Chaser"], 5, -12), rammer = Put(p["Rammer"], -14, -10),
			spitter = Put(p["Spitter"], -12, -10), homer = Put(p["Homer"], 0, -15), lobber = Put(p["Lobber"], 12, -10),
			trailer = Put(p["Trailer"], 20, -24), exploder = Put(p["Exploder"], -18, -10),
			far = Put(p["Spitter"], -5, -26), hidden = Put(p["Homer"], 0, 13.5f);
		var seen = new HashSet<Bullet>();
		bool roamed = false, idled = false, chased = false, rammed = false, stopped = false, looked = false, farHeld = false, hidHeld = false;
		int burst = 0;
		var last = slimey.transform.position;
		for (int i = 1; i <= 30; i++) {
			Game.Seconds(0.25f);
			var speed = Anim(slimey).GetFloat("Speed");
			roamed |= speed == 1 && slimey.transform.position != last;
			idled |= roamed && speed == 0 && slimey.transform.position == last;
			last = slimey.transform.position;
			chased |= chaser && Anim(chaser).GetBool("Chase") && Vector3.Distance(chaser.transform.position, At("Player2")) < 4;
			stopped |= rammed && rammer.tag == "Enemy";
			rammed |= rammer.tag == "Breaker";
			farHeld |= far && Held(far);
			hidHeld |= hidden && Held(hidden);
			var head = spitter.transform.FindChild("Head");
			looked |= i <= 6 && Vector3.Angle(head.forward, At("Player1") - head.position) < 10;
			var bullets = Object.FindObjectsOfType<Bullet>();
			seen.UnionWith(bullets);
			burst = System.Math.Max(burst, bullets.Count(b => b.GetType() == typeof(Bullet)));
		}
		Assert.True(roamed && idled && chased && looked);
		Assert.Contains("sound Audio/ChaserAlert", Game.Log);
		Assert.True(Anim(rammer).triggers.Contains("Prepare") && rammed);
		Assert.Contains("sound Audio/RammerRoar", Game.Log);
		Assert.False(Game.Get<Tether>("Tether").Active);
		Assert.True(stopped && rammer);
		Assert.True(Game.Log.Split('\n').Count(l => l == "sound Audio/Spit") >= 3);
		Assert.True(seen.Count(b => b is Homing) >= 2 && seen.Count(b => b is BulletLob) >= 2 && seen.Count(b => b is BulletTrail) >= 3);
		Assert.True(Anim(spitter).triggers.Contains("Attack") && farHeld && hidHeld);
		Assert.True(exploder == null && burst > 30);
		Assert.Contains("sound Audio/SplatExplode", Game.Log);
	}

	[Fact]
	public void BulletsFlyHomeBurstStayAndDieOnContactOrExpiry()
	{
		var p = Start();
		GameObject Shot(string enemy, float x, float z, Vector3 dir)
		{
			var bullet = Game.Field<GameObject>(p[enemy].GetComponent<Enemy>(), "bullet");
			var b = (GameObject)Object.Instantiate(bullet, new Vector3(x, 0, z), Quaternion.LookRotation(dir));
			b.GetComponent<Bullet>().SetDirection(dir);
			return b;
		}
		var rock = Game.Tagged("Obstacle")[0].transform.position;
		var pillar = Game.Tagged("ObstacleTall")[0].transform.position;
		GameObject straight = Shot("Spitter", -20, -32, Vector3.right), player = Shot("Spitter", -15, 0, Vector3.right),
			tether = Shot("Spitter", 1, 7, -Vector3.forward), trail = Shot("Trailer", 2, 0, -Vector3.right),
			low = Shot("Spitter", rock.x, rock.z - 6, Vector3.forward), tall = Shot("Spitter", pillar.x, pillar.z - 6, Vector3.forward),
			homing = Shot("Homer", -1, -10, Vector3.forward), lob = Shot("Lobber", 25, -20, -Vector3.right);
		Game.Seconds(1.5f);
		Assert.False(player.GetComponent<Bullet>().Active);
		Assert.True(player.transform.position.x < -6);
		Assert.True(homing.transform.forward.x < -0.3f);
		var second = Shot("Homer", -1, -10, Vector3.forward);
		Game.Seconds(1);
		Assert.True(second.transform.forward.x > 0.3f);
		Object.Destroy(second);
		Assert.True(!player && !tether && !low && !tall && trail && straight);
		Assert.True(Vector3.Distance(straight.transform.position, new Vector3(4, 0, -32)) < 1);
		var end = lob.transform.position + -Vector3.right * 5;
		Game.Seconds(0.8f);
		Assert.True(!lob.GetComponent<Bullet>().Active && Object.FindObjectsOfType<Bullet>().Count(b => b.GetType() == typeof(Bullet) && Vector3.Distance(b.transform.position, end) < 6) >= 5);
		Game.Seconds(0.5f);
		Assert.False(straight);
	}
}
