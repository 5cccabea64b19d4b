// The first scene (build index 0): the persistent root "MainRoot" with the Runner, the sound manager,
// the loading iris, splash and help screens, the endless cross-over screen and the aperture blends;
// and the texture loader with the game's shared materials. (The purchase and no-internet popups only
// serve the menus: they are in the menu scene, updated after the menus that check whether they are open.)
using System.Collections.Generic;
using UnityEngine;

static class BootScene
{
	internal const string Name = "Boot";

	/// <summary>The shared materials: foreground and background taint (parallel) and universal ones.</summary>
	internal static Material[] Foreground, Background, Universal;

	internal static void Register()
	{
		Engine.RegisterScene(Name, Create);
	}

	static Material Mat(string name)
	{
		Material m = new Material();
		m.name = name;
		return m;
	}

	static void Create()
	{
		Foreground = new Material[] { Mat("City_Fg"), Mat("Street_Fg") };
		Background = new Material[] { Mat("City_Bg"), Mat("Street_Bg") };
		Universal = new Material[] { Mat("Water"), Mat("Props") };

		GameObject root = Build.Obj("MainRoot", (Transform)null);
		Runner runner = Build.Add<Runner>(root);
		// the music source holds the menu track, so it plays from the start when music is on
		SoundManager sound = Build.Get<SoundManager>(Build.Obj("SoundManager", root, typeof(SoundManager), typeof(AudioSource)));
		sound.m_MusicSource = Build.Get<AudioSource>(sound.gameObject);
		sound.m_MenuMusic = sound.m_MusicSource.clip = new AudioClip();

		Camera cam = Build.Add<Camera>(Build.Obj("MenuCamera", root));
		cam.transform.localPosition = new Vector3(0, 0, -10);
		runner.m_MainCamera = cam;

		GameObject iris = Build.Obj("LoadingIris", root, typeof(Animation));
		runner.m_LoadingAnimation = Build.Get<Animation>(iris);
		runner.m_LoadingText = Build.Text("LoadingText", root);   // not under the iris: opening it activates the iris recursively

		runner.m_SplashScreen = Build.Obj("SplashScreen", root);
		Localized("SplashTitle", runner.m_SplashScreen, "loading");

		GameObject help = Build.Obj("HelpScreens", root);
		runner.m_HelpScreenAnim = Build.Slide(help, false, "Placement", "InRight", "OutRight");
		runner.m_HelpScreens = new List<GameObject>();
		for (int i = 1; i <= 6; i++)
		{
			GameObject screen = Build.Obj("HelpScreen" + i, help);
			Localized("HelpText", screen, "help_" + i);
			runner.m_HelpScreens.Add(screen);
		}
		runner.m_JumpButtonText = Build.Text("JumpButtonText", runner.m_HelpScreens[0]);
		runner.m_RoarButtonText = Build.Text("RoarButtonText", runner.m_HelpScreens[0]);
		help.SetActiveRecursively(false);
		help.active = true;

		runner.crossOverScreen = Build.Obj("CrossOverScreen", root);
		runner.distanceText = Build.Text("DistanceText", runner.crossOverScreen);
		runner.distanceValueText = Build.Text("DistanceValue", runner.crossOverScreen);
		runner.scoreText = Build.Text("ScoreText", runner.crossOverScreen);
		runner.scoreValueText = Build.Text("ScoreValue", runner.crossOverScreen);
		runner.lastCity = Build.Text("LastCity", runner.crossOverScreen);
		runner.nextCity = Build.Text("NextCity", runner.crossOverScreen);
		runner.crossOverScreen.SetActiveRecursively(false);

		runner.forgroundMaterial = Foreground;
		runner.backgroundMaterial = Background;
		runner.universalMaterial = Universal;

		Build.Obj("ApertureBlends", root, typeof(ApertureManager));

		GameObject textures = Build.Obj("TextureLoader", (Transform)null, typeof(TextureLoader));
		foreach (Material[] set in new Material[][] { Foreground, Background, Universal })
		{
			foreach (Material m in set)
			{
				Build.Obj(m.name, textures, typeof(MeshRenderer)).renderer.sharedMaterial = m;
			}
		}

		Build.FillBlanks(root);
		Build.FillBlanks(textures);
	}

	/// <summary>A text filled from the loca file through LocalizedTextMeshScript.</summary>
	internal static LocalizedTextMeshScript Localized(string name, GameObject parent, string ident)
	{
		LocalizedTextMeshScript script = Build.Add<LocalizedTextMeshScript>(Build.Text(name, parent).gameObject);
		script.m_LocaIdent = ident;
		return script;
	}
}
