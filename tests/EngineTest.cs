using System;
using UnityEngine;
using Xunit;

// The engine stand-in keeps global state (objects, time, preferences), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Each test starts on a new, empty player.
	public abstract class EngineTest
	{
		protected EngineTest()
		{
			EngineHost.Reset();
			MySDKCaller.Billing.Instance.Operator = string.Empty;
			HTR2GlobalConfig.Instance.MessageManagementData = null;
			// BadgeManager shares its buttons' references in a static list, which one game session keeps.
			((System.Collections.IList)typeof(BadgeManager.ScreenButtonReferenceWithCallback.ScreenButtonReference)
				.GetField("m_activeReferences", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
		}

		// Adds a component to an inactive object, sets its inspector fields, then activates it, as a scene load does.
		protected static T AddInactive<T>(GameObject go, Action<T> setup) where T : Component
		{
			bool active = go.activeSelf;
			go.SetActive(false);
			T component = go.AddComponent<T>();
			setup(component);
			go.SetActive(active);
			return component;
		}

		// The player's settings, with a game controller that is not started: only its state is read.
		protected static User MakeUser()
		{
			new GameObject("Game", typeof(MoonBug)).AddComponent<GameController>().enabled = false;
			return new GameObject("User").AddComponent<User>();
		}

		// The game scene as the start builds it, run until the main menu is reached.
		protected static GameController StartGame()
		{
			Scenes.Register();
			EngineHost.LoadScene(1);
			for (int i = 0; i < 100 && (GameController.Instance.state != GameController.State.MainMenu || GameController.Instance.isLoading); i++)
				EngineHost.RunFrame();
			EngineHost.RunFrame();
			return GameController.Instance;
		}

		// The game started as above, with the track readied and a run begun.
		protected static GameController StartRun()
		{
			GameController game = StartGame();
			game.StartCoroutine(game.FinishInitialisingTrack());
			EngineHost.RunFrames(10);
			game.GameIntro();
			game.StartEndless();
			return game;
		}

		protected static T Child<T>(Component parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}

		// A screen of UI, with its panel of the same name, hidden.
		protected static T Screen<T>(string name) where T : UIScreen
		{
			T screen = Child<T>(UI.Instance, name);
			Child<UIPanel>(screen, name).gameObject.SetActive(false);
			return screen;
		}

		// Gives each empty object, widget and control field of the component a child of its own, as its prefab holds.
		protected static T Wire<T>(T component) where T : Component
		{
			foreach (System.Reflection.FieldInfo f in component.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
			{
				System.Type t = f.FieldType;
				bool control = t == typeof(GameObject) || typeof(UIWidget).IsAssignableFrom(t) || t == typeof(UIButton) || t == typeof(UIInput)
					|| t == typeof(UIGrid) || t == typeof(UITable) || t == typeof(UIScrollView) || t == typeof(UIPlaySound) || t == typeof(ClippedProgressBar);
				if (!control || (f.GetValue(component) as UnityEngine.Object) != null)
					continue;
				GameObject child = new GameObject(f.Name);
				child.transform.SetParent(component.transform, false);
				f.SetValue(component, t == typeof(GameObject) ? (object)child : child.AddComponent(t));
			}
			return component;
		}

		protected static void SetField(object target, string field, object value)
		{
			target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
		}

		protected static AnimationCurve Linear(float endTime, float endValue)
		{
			float slope = endValue / endTime;
			return new AnimationCurve(new Keyframe(0f, 0f, slope, slope), new Keyframe(endTime, endValue, slope, slope));
		}
	}
}
