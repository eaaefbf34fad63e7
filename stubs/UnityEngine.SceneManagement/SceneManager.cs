// Stand-in for Unity's SceneManager, Scene and LoadSceneMode (UnityEngine.SceneManagement): scenes
// are built by the host's registered builders when the Engine processes a load at frame end.
using System;

namespace UnityEngine.SceneManagement
{
    /// <summary>How a load treats the scenes already loaded: only Single, which replaces them.</summary>
    public enum LoadSceneMode
    {
        Single
    }

    /// <summary>Loads scenes through the Engine and names the active one.</summary>
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Engine.QueueSceneLoad(sceneName);

        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);
    }

    /// <summary>A handle to one scene instance; handles to the same instance are equal.</summary>
    public readonly struct Scene : IEquatable<Scene>
    {
        private readonly SceneInfo _info;

        internal Scene(SceneInfo info) => _info = info;

        public string name => _info?.Name;

        public bool Equals(Scene other) => ReferenceEquals(_info, other._info);

        public override bool Equals(object obj) => obj is Scene s && Equals(s);

        public override int GetHashCode() => _info?.GetHashCode() ?? 0;

        public static bool operator ==(Scene a, Scene b) => a.Equals(b);

        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    /// <summary>The Engine's record of one scene instance.</summary>
    internal sealed class SceneInfo
    {
        internal SceneInfo(string name) => Name = name;

        internal string Name { get; }
    }
}
