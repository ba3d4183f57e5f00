// The start: loads the landing scene and runs frames until the game reaches its main menu, printing the log,
// the game's state changes and the loading progress.
using System;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		Scenes.Register();
		EngineHost.LoadScene(0);
		GameController game = null;
		float progress = 0f;
		for (int frame = 1; frame <= 3000; frame++)
		{
			EngineHost.RunFrame(1f / 30f);
			if (game == null && GameController.Instance != null)
			{
				game = GameController.Instance;
				game.OnDidBeginState += (from, to) => Console.WriteLine("[Start] GameController state: " + from + " -> " + to);
			}
			if (LoadingScreen.Instance != null && LoadingScreen.Instance.Progress != progress)
			{
				progress = LoadingScreen.Instance.Progress;
				Console.WriteLine("[Start] Loading " + Mathf.RoundToInt(progress * 100f) + "%");
			}
			if (game != null && game.state == GameController.State.MainMenu && !game.isLoading)
			{
				Console.WriteLine("[Start] Main menu reached after " + frame + " frames");
				return 0;
			}
		}
		Console.WriteLine("[Start] The main menu was not reached");
		return 1;
	}
}
