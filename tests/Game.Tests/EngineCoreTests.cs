using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EngineCoreTests : EngineTest
{
    class Probe : MonoBehaviour
    {
        public List<string> calls = new List<string>();
        void Awake() => calls.Add("Awake");
        void OnEnable() => calls.Add("OnEnable");
        void Start() { calls.Add("Start"); StartCoroutine(Run()); }
        void Update() => calls.Add("Update");
        void OnDisable() => calls.Add("OnDisable");
        void OnDestroy() => calls.Add("OnDestroy");
        IEnumerator Run() { yield return new WaitForSeconds(0.5f); calls.Add("Waited@" + Time.frameCount); }
    }

    [Fact]
    public void Messages_come_in_unity_order_and_coroutines_wait_in_game_time()
    {
        var p = Add<Probe>();
        Assert.Equal(new[] { "Awake", "OnEnable" }, p.calls);
        int start = Time.frameCount;
        Frames(40);
        Assert.Equal("Start", p.calls[2]);
        Assert.Contains("Waited@" + (start + 31), p.calls);
        p.gameObject.SetActive(false);
        Object.Destroy(p.gameObject);
        Assert.True(p != null);
        Frames();
        Assert.True(p == null);
        Assert.Equal(new[] { "OnDisable", "OnDestroy" }, p.calls.GetRange(p.calls.Count - 2, 2));
    }
}
