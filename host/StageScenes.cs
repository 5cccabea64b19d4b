// The sub-stage scenes "<city>_stage0S_substage0M" of stage_config, all from one builder: the root with
// its end marker, a platform layer (ground on layer 8 with a gap, harmless cars, a hurting SWAT prop on
// the ground, a helicopter and a power-up in the air) and a background layer. The kinds vary with the
// stage and sub-stage number.
using UnityEngine;

static class StageScenes
{
	internal const float Length = 64;
	static readonly string[] Dangers = { "SwatTeam", "SwatVan", "Tank", "Helicopter" };   // also the ids of their danger sounds

	internal static void Register()
	{
		for (int city = 0; city < 8; city++)
		{
			for (int stage = 1; stage <= 3; stage++)
			{
				int count = StageConfig.Instance.GetSubStageCount(city, stage - 1);
				for (int sub = 1; sub <= count; sub++)
				{
					string name = StageConfig.Instance.GetCityString(city) + "_stage" + stage.ToString("00") + "_substage" + sub.ToString("00");
					int s = stage, m = sub;
					Engine.RegisterScene(name, () => Create(name, s, m));
				}
			}
		}
	}

	static void Create(string name, int stage, int sub)
	{
		GameObject root = Build.Obj(name, (Transform)null);
		GameObject platform = Build.Obj("PlatformLayer", root);
		GameScenes.Floor(platform, 0, 34);
		GameScenes.Floor(platform, 38, Length);
		for (int i = 0; i < 3; i++)
		{
			Prop("Car", platform, 4 + 4 * i, 1, "category_car", false);
		}
		PowerUpScript powerUp = Build.Add<PowerUpScript>(GameScenes.Art(new string[] { "Star", "Wings", "Chilli" }[(sub - 1) % 3], platform, BootScene.Universal[1], 18, 3.5f));
		powerUp.powerUp = (PowerUpEffect)((sub - 1) % 3);
		Setup(powerUp, "category_powerup", false, new Vector3(0.5f, 0.5f, 1));
		Prop(Dangers[(stage + sub) % 3], platform, 26, 1, "category_danger", true);
		Prop("Helicopter", platform, 48, 4.5f, "category_danger", true).colliderSize = new Vector3(1.5f, 0.75f, 1);
		Prop("Car", platform, 56, 1, "category_car", false);
		Prop("Car", platform, 60, 1, "category_car", false);
		GameScenes.Art("Skyline", Build.Obj("BackgroundLayer", root), BootScene.Foreground[0], Length / 2, 6);
		GameScenes.Marker("SubStageEnd", root, Length);
	}

	static PropScript Prop(string name, GameObject layer, float x, float y, string category, bool hurting)
	{
		PropScript prop = Build.Add<PropScript>(GameScenes.Art(name, layer, BootScene.Universal[1], x, y));
		Setup(prop, category, hurting, new Vector3(1, 1, 1));
		if (hurting)
		{
			AudioScript sound = Build.Add<AudioScript>(Build.Obj("DangerSound", prop.gameObject, typeof(AudioSource)));
			sound.clips = new AudioClip[] { new AudioClip() };
			sound.id = System.Array.IndexOf(Dangers, name);
		}
		else
		{
			// The debris of a smash flies in front of the lizard (z), out of its controller's way.
			Build.Obj("Physics", prop.gameObject, typeof(BoxCollider), typeof(Rigidbody), typeof(PhysicsObjects)).transform.localPosition = new Vector3(0, 0, -1.5f);
		}
		return prop;
	}

	static void Setup(PropScript prop, string category, bool hurting, Vector3 size)
	{
		prop.category = category;
		prop.isHurting = hurting;
		prop.colliderSize = size;
	}
}
