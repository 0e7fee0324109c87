/*
 * Runs the game as additive scenes. On start it loads the initial scene, or adopts one that is
 * already open, and then loads each permanent scene. LoadScene swaps the tracked PreviousScene for
 * a new one. PreviousScene is the only scene LoadScene unloads, so permanent scenes stay loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GarnoNo
{
	public class LoadingManager : MonoSingleton<LoadingManager>
	{
		public List<string> PermanentScenes;
	    public bool WillLoadPermanentScenes;
		public string InitialScene = "Menu";
		public string PreviousScene = string.Empty;

	    // Use this for initialization
		protected void Awake()
		{
			Application.targetFrameRate = 60;
	        Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		protected void Start () 
		{
			Initialize();
	        LoadPermanentScenes();   
		}

		protected virtual void Initialize()
		{
			LoadInitialScene();
		}

	    // Update is called once per frame
	    void Update () 
		{
			
		}

		public virtual void LoadScene(string name)
		{
			ObjectPooler.CallAllPooledObjects();

			string previousScene = MonoSingleton<LoadingManager>.Instance.PreviousScene;
			// Unloading by the recorded name needs PreviousScene to name a loaded scene, which
			// LoadInitialScene sets up at start.
			SceneManager.UnloadSceneAsync(previousScene);
			SceneManager.LoadScene(name, LoadSceneMode.Additive);

            MonoSingleton<LoadingManager>.Instance.PreviousScene = name;
		}

		public static void LoadInitialScene()
		{
			// With only one scene open, the initial scene is loaded; otherwise the scene at index
			// 1 is taken as the current one.
			if (SceneManager.sceneCount == 1)
			{
				SceneManager.LoadScene(MonoSingleton<LoadingManager>.Instance.InitialScene, LoadSceneMode.Additive);
				MonoSingleton<LoadingManager>.Instance.PreviousScene = MonoSingleton<LoadingManager>.Instance.InitialScene;
			}
		    else
		    {
		        MonoSingleton<LoadingManager>.Instance.PreviousScene = SceneManager.GetSceneAt(1).name;
		    }
		}

		private void LoadPermanentScenes()
		{
			foreach (string scene in PermanentScenes)
			{
				SceneManager.LoadScene(scene, LoadSceneMode.Additive);
			}
		}
	}
}
