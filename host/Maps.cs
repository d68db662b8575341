// Scene setup of the map scenes, where the stages are played.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        static void RegisterMaps()
        {
        }
    }
}
