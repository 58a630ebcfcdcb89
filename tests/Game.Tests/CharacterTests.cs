using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using R3;
using UnityEngine;
using UnityEngine.SceneManagement;
using VContainer;
using VContainer.Unity;
using Xunit;

// Issue 15: the playable character. The host's MainCharacterScene (HostCharacter) under a gameplay scope with
// GamePlaySceneLifetimeScope's registrations (that scope itself is not in the build yet: its camera and vibration parts), on a floor.
public class CharacterTests : EngineTest
{
    public CharacterTests() => Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "character-tests-" + Guid.NewGuid().ToString("N"))).FullName;

    public class GamePlayScope : SceneLifetimeScope
    {
        protected override void Config(IContainerBuilder builder)
        {
            builder.Register<GlobalEvents>(Lifetime.Singleton).As<GlobalEvents>();
            builder.Register<EnemiesRegistry>(Lifetime.Singleton).As<EnemiesRegistry>();
            builder.Register<CurrentLevel>(Lifetime.Singleton).As<CurrentLevel>();
            builder.RegisterFactory<SaveData>(resolver => () => resolver.Resolve<SaveSystem>().GetSaveData(), Lifetime.Singleton);
            builder.Register<TransitionsTableFactory>(Lifetime.Singleton);
            builder.RegisterFactory<TransitionsTable<CharacterState, CharacterEvent, CharacterStateData>>(resolver =>
            {
                var factory = resolver.Resolve<TransitionsTableFactory>();
                var saveData = resolver.Resolve<Func<SaveData>>()();
                return () => factory.Build(new CharacterConditions(), saveData.saveDataUnlockables.maxAttackChain.CurrentValue,
                    saveData.saveDataUnlockables.maxAttackCrouchChain.CurrentValue);
            }, Lifetime.Singleton);
        }
    }

    PlayableCharacterController player;
    GamePlayScope gameplay;
    SaveData Save => LifetimeScope.Find<MasterSceneLifetimeScope>().Container.Resolve<SaveSystem>().GetSaveData();
    IObjectResolver Character => player.GetComponentInParent<CharacterLifetimeScope>().Container;
    CharacterState State => player.StateMachine.CurrentState.CurrentValue;
    Vector3 Position => player.characterActor.Position;

    /// <summary>The host, new game on the first slot (the demo level, gameplay input on), then GamePlayScene with a floor from
    /// x -10 to 10 (top at y 0) and MainCharacterScene with the player at (0, y).</summary>
    void StartPlayer(float y = 0)
    {
        GameHost.Start();
        Frames(30);
        GameHost.Execute("tap Return");
        Until(() => LifetimeScope.Find<MasterSceneLifetimeScope>().Container.Resolve<LevelLoaderData>().ActiveScene.CurrentValue == SceneName._2);
        SceneManager.RegisterSceneBuilder(nameof(SceneName.GamePlayScene), () =>
        {
            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            floor.center = new Vector3(0, -0.5f, 0);
            floor.size = new Vector3(20, 1, 4);
            var manager = new GameObject("GamePlaySceneManager").AddComponent<GamePlaySceneManager>();
            gameplay = new GameObject("GamePlayScope").AddComponent<GamePlayScope>();
            HostScenes.Set(gameplay, "sceneManagerBase", manager);
        });
        SceneManager.LoadScene(nameof(SceneName.GamePlayScene), LoadSceneMode.Additive);
        Frames(2);
        SceneManager.RegisterSceneBuilder(nameof(SceneName.MainCharacterScene), () => HostCharacter.MainCharacterScene(() => gameplay, new Vector3(0, y, 0)));
        SceneManager.LoadScene(nameof(SceneName.MainCharacterScene), LoadSceneMode.Additive);
        Frames(3);
        player = UnityEngine.Object.FindObjectOfType<PlayableCharacterController>();
    }

    // Job 1: the scope builds the character's container: its settings, damage components, input, machine over the gameplay
    // scope's table; the controller and the followers got their injections; Idle is entered; another character gets the mock
    // input and is registered as an enemy.
    [Fact]
    public void Character_scope_assembles_the_character_and_enters_Idle()
    {
        StartPlayer();
        Assert.Equal(CharacterState.Idle, State);
        Assert.IsType<CharacterInput>(Character.Resolve<ICharacterInput>());
        Assert.Same(Character.Resolve<CharacterStateMachine>(), player.StateMachine);
        Assert.Equal(Enum.GetValues(typeof(CharacterState)).Length, player.StateSettings.Count);
        Assert.Same(player.input, Character.Resolve<ICharacterInput>());
        Assert.NotNull(player.debugInfo.logger);

        var enemy = HostCharacter.Player("Enemy", false, new Vector3(5, 0, 0), gameplay).GetComponentInChildren<PlayableCharacterController>();
        Frames(2);
        Assert.IsType<MockCharacterInput>(enemy.input);
        Assert.Contains(enemy, gameplay.Container.Resolve<EnemiesRegistry>().List);
        Assert.NotSame(enemy.StateMachine, player.StateMachine);
    }

    // Jobs 3 and 4: holding D runs right along the floor and letting go stops; a jump tap rises (a jump used) and, released,
    // falls and lands;
    // running off the floor's edge falls.
    [Fact]
    public void Input_runs_jumps_and_lands_on_the_floor_and_falls_off_its_edge()
    {
        StartPlayer();
        var states = new List<CharacterState>();
        player.StateMachine.CurrentState.Subscribe(states.Add);
        GameHost.Execute("press D");
        Frames(30);
        Assert.Equal(CharacterState.Run, State);
        Assert.InRange(Position.x, 2.5f, 3.5f);
        Assert.Equal(0, Position.y, 3);
        GameHost.Execute("release D");
        Frames(2);
        Assert.Equal(CharacterState.Idle, State);

        GameHost.Execute("tap Space");
        Frames(10);
        Assert.Equal(CharacterState.Fall, State);
        Assert.True(Position.y > 0.3f);
        Assert.Equal(0, player.variables.jumpsLeft.Value);
        Frames(60);
        Assert.Equal(new[] { CharacterState.Idle, CharacterState.Run, CharacterState.Idle, CharacterState.Rise, CharacterState.Fall, CharacterState.Idle }, states);
        Assert.Equal(0, Position.y, 3);

        GameHost.Execute("press D");
        Frames(150);
        Assert.Equal(CharacterState.Fall, State);
        Assert.True(Position.y < -1);
    }
}
