using UnityEngine;
using UnityEngine.InputSystem;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds the few objects a test needs with the stand-in, as a scene would.</summary>
static class World
{
    public static void Reset()
    {
        EngineHost.Reset();
        EngineHost.DeclareLayers("Player", "Rats", "Destructible", "Ground");
        CheckpointManager.ResetCheckpointData();
    }

    public static GameObject Block(string name, float x, float y, float width, float height, string layer = "Ground")
    {
        var go = new GameObject(name);
        go.layer = LayerMask.NameToLayer(layer);
        go.transform.position = new Vector3(x, y);
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }

    public static PlayerMovement Player(float x)
    {
        Block("Floor", 0f, -0.5f, 200f, 1f);
        var go = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
        go.transform.position = new Vector3(x, 0.8f);
        go.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 1.6f);
        go.AddComponent<Animator>();
        var player = go.AddComponent<PlayerMovement>();
        player.groundLayer = LayerMask.GetMask("Ground", "Default");
        EngineHost.Run(0.2f);
        return player;
    }

    public static void Hold(Key key, float seconds)
    {
        EngineHost.Press(key);
        EngineHost.Run(seconds);
        EngineHost.Release(key);
    }
}
