/*
 * Builds the first scene in code, then hands standard input to Player.Run. Each object comes out
 * of Build inactive, so components can be added and references such as sceneRoot and the
 * ExcelGameData asset set before any Awake runs. Only then are all the root objects passed to
 * Player.ActivateTogether.
 */
using System;
using UnityEngine;

/// <summary>
/// The start: builds what the first Unity scene held, gives the inspector references, activates
/// everything together and runs the player loop on the commands read from standard input.
/// </summary>
public static class GameStart
{
    static GameObject Build(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        // Inactive from the start, so the components added below do not wake until activation, by
        // which time the other objects they look up by name exist.
        go.SetActive(false);
        if (parent != null) go.transform.parent = parent;
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    public static void Main()
    {
        BuildFirstScene();
        Player.Run(Console.In);
    }

    public static void BuildFirstScene()
    {
        GameObject uiRoot = Build("UI Root", null);
        GameObject container = Build("Container", uiRoot.transform);
        // AdPanel and Container are switched on here while UI Root stays off, so they become
        // active in the hierarchy as soon as UI Root does.
        Build("AdPanel", container.transform).SetActive(true);
        container.SetActive(true);

        GameObject scene = Build("SceneManageController", null, typeof(SceneManageController), typeof(SceneFactory));
        scene.GetComponent<SceneManageController>().sceneRoot = container;
        GameObject data = Build("GameDataController", null, typeof(GameDataController), typeof(SaveLoadManageController),
            typeof(HttpManageController), typeof(ExcelDataController));
        data.GetComponent<ExcelDataController>().data = (ExcelGameData)Resources.Load("Data/ExcelGameData", typeof(ExcelGameData));

        Player.ActivateTogether(uiRoot, scene, data,
            Build("AudioManager", null, typeof(AudioManager)),
            Build("PromenadePluginManageController", null, typeof(AndroidPluginWrapper)),
            Build("AdfurikunUtility", null, typeof(AdfurikunUtility)),
            Build("AdfurikunMovieRewardUtility", null, typeof(AdfurikunMovieRewardUtility)),
            Build("GoogleAnalyticsV4", null, typeof(GoogleAnalyticsV4)));
    }
}
