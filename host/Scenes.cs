// Scene setup: what each scene holds, built by code since no scene file can be read here.
using System;
using CodeStage.AntiCheat.Examples;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Scenes
    {
        /// <summary>A fresh start of the game at the named scene.</summary>
        public static void Start(string scene)
        {
            Engine.Reset();
            SceneManager.scenes["ActExample"] = ActExample;
            SceneManager.LoadScene(scene);
        }

        static void ActExample()
        {
            new GameObject("Cube", typeof(ActRotatorExample));
        }
    }
}
