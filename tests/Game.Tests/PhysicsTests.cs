using System.Collections.Generic;
using System.Reflection;
using R3;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class PhysicsTests : EngineTest
{
    static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
    static void Set(object o, string field, object v) => o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, v);

    static GameObject Body(string tag, Vector3 at, bool rigidbody = true)
    {
        var go = new GameObject(tag) { tag = tag };
        go.transform.position = at;
        go.AddComponent<BoxCollider>();
        if (rigidbody) go.AddComponent<Rigidbody>().useGravity = false;
        return go;
    }

    static T Zone<T>(Vector3 at) where T : Component
    {
        var c = Add<BoxCollider>("zone");
        c.isTrigger = true;
        c.size = Vector3.one * 2;
        c.transform.position = at;
        return c.gameObject.AddComponent<T>();
    }

    [Fact]
    public void Trigger_event_trigger_reports_tagged_enter_and_exit_once_only()
    {
        var t = Zone<OnTriggerEventTrigger>(Vector3.zero);
        Get<List<string>>(t, "tags").Add("Player");
        var log = new List<string>();
        Get<UnityEvent>(t, "OnEnter").AddListener(() => log.Add("enter"));
        Get<UnityEvent<Collider>>(t, "OnExitWithCollider").AddListener(c => log.Add("exit " + c.name));
        t.OnEnterObservable.Subscribe(c => log.Add("observed " + c.name));
        var player = Body("Player", new Vector3(5, 0, 0));
        Body("Enemy", new Vector3(0.5f, 0, 0));
        Frames(3);
        Assert.Empty(log);
        player.transform.position = new Vector3(1.2f, 0, 0);
        Frames(3);
        Assert.Equal(new[] { "observed Player", "enter" }, log);
        player.GetComponent<Rigidbody>().velocity = new Vector3(30, 0, 0);
        Frames(3);
        Assert.Equal("exit Player", log[2]);

        Set(t, "onlyOnce", true);
        Set(t, "_hasTriggered", false);
        for (int i = 0; i < 2; i++)
        {
            player.GetComponent<Rigidbody>().velocity = Vector3.zero;
            player.transform.position = Vector3.zero;
            Frames(2);
            player.transform.position = new Vector3(9, 0, 0);
            Frames(2);
        }
        Assert.Equal(2, log.FindAll(s => s == "enter").Count);
    }

    [Fact]
    public void Trigger_2D_honours_tag_and_enter_delay()
    {
        var zone = Add<BoxCollider2D>("zone2D");
        zone.isTrigger = true;
        var t = zone.gameObject.AddComponent<OnTriggerEventTrigger2D>();
        Set(t, "chooseTag", "Player");
        Set(t, "enterDelay", 0.5f);
        var log = new List<string>();
        float start = Time.time;
        Get<UnityEvent>(t, "OnEnter").AddListener(() => log.Add("enter@" + (Time.time - start).ToString("0.0")));
        Get<UnityEvent<Collider2D>>(t, "OnExitWithCollider").AddListener(c => log.Add("exit " + c.name));
        var other = new GameObject("Enemy") { tag = "Enemy" };
        other.AddComponent<BoxCollider2D>(); other.AddComponent<Rigidbody2D>();
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = new Vector3(0.8f, 0, 3f);
        player.AddComponent<BoxCollider2D>(); player.AddComponent<Rigidbody2D>();
        Frames(20);
        Assert.Empty(log);
        Frames(20);
        Assert.Equal(new[] { "enter@0.5" }, log);
        player.transform.position = new Vector3(1.2f, 0, 0);
        Frames(2);
        Assert.Equal("exit Player", log[1]);
    }

    [Fact]
    public void Trigger_pairs_need_a_rigidbody_and_end_when_an_object_is_destroyed()
    {
        var h = Zone<CharacterActivatorTriggerEventHandler>(Vector3.zero);
        h.tag = "Player";
        var log = new List<string>();
        h.OnEnter.Add(new UnityEvent()); h.OnEnter[0].AddListener(() => log.Add("enter"));
        h.OnExit.Add(new UnityEvent()); h.OnExit[0].AddListener(() => log.Add("exit"));
        Body("Player", Vector3.zero, rigidbody: false);
        Frames(3);
        Assert.Empty(log);
        var player = Body("Player", new Vector3(0, 1, 0));
        Frames(1);
        Object.Destroy(player);
        Frames(2);
        Assert.Equal(new[] { "enter", "exit" }, log);
    }

    [Fact]
    public void Box_overlap_and_ray_cast_components_fire_on_tagged_colliders_in_their_layers()
    {
        var check = Add<BoxOverlapCheck>("check");
        var box = check.gameObject.AddComponent<BoxCollider>();
        box.size = Vector3.one * 2;
        Set(check, "boxCollider", box);
        Set(check, "targetTag", "Enemy");
        Set(check, "layerMask", (LayerMask)(1 << 8));
        int overlaps = 0;
        check.onOverlap.AddListener(() => overlaps++);
        var enemy = Body("Enemy", new Vector3(1.4f, 0, 0), rigidbody: false);
        enemy.layer = 8;
        Assert.True(check.CheckOverlapBox());
        enemy.layer = 0;
        Assert.False(check.CheckOverlapBox());
        Assert.Equal(1, overlaps);
        check.gameObject.SetActive(false);

        var ray = Add<RayCastComponent>("ray");
        ray.transform.position = new Vector3(-5, 0, 0);
        Set(ray, "direction", Vector3.right);
        Set(ray, "distance", 10f);
        Set(ray, "layerMask", (LayerMask)(-1));
        Set(ray, "targetTag", "Enemy");
        var hits = new List<Vector3>();
        ray.onHit.AddListener(hits.Add);
        Assert.True(ray.CheckRayCast());
        Assert.Equal(0.9f, hits[0].x, 3);
        Set(ray, "targetTag", "Player");
        Assert.False(ray.CheckRayCast());
        Set(ray, "distance", 3f);
        Set(ray, "targetTag", "");
        Assert.False(ray.CheckRayCast());
    }

    [Fact]
    public void Sphere_query_filters_its_box_to_an_ellipsoid_and_ignores_triggers()
    {
        var q = Add<OverlapSphereQuery>("query");
        q.radii = new Vector3(3, 0.5f, 0.5f);
        var inside = Body("a", new Vector3(2.5f, 0, 0), rigidbody: false);
        var corner = Body("b", new Vector3(2.5f, 0.9f, 0), rigidbody: false);
        Body("trigger", Vector3.zero, rigidbody: false).GetComponent<Collider>().isTrigger = true;
        Assert.Equal(new[] { "a", "b" }, System.Array.ConvertAll(q.Query(-1), c => c.name));
        Set(q, "useEllipsoid", true);
        var results = new Collider[4];
        Assert.Equal(1, q.QueryNonAlloc(results, -1));
        Assert.Equal("a", results[0].name);

        var box = Add<OverlapBoxQuery>("box");
        box.halfExtents = new Vector3(3, 0.1f, 0.1f);
        box.transform.rotation = Quaternion.Euler(0, 0, 90);
        Assert.Empty(box.Query(-1));
        box.transform.rotation = Quaternion.identity;
        Assert.Equal(1, box.QueryNonAlloc(results, -1));
    }
}
