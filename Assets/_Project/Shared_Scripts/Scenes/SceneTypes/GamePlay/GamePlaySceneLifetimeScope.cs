using Cinemachine;
using VContainer.Unity;
using UnityEngine;
using VContainer;

public class GamePlaySceneLifetimeScope : SceneLifetimeScope
{
    [SerializeField] private CinemachineBrain cinemachineBrain;
    [SerializeField] private Camera mainCamera;
    
    protected override void Config(IContainerBuilder builder)
    {
        builder.RegisterInstance(cinemachineBrain).As<CinemachineBrain>();
        builder.Register<CinemachineBrainWrapper>(Lifetime.Singleton).As<CinemachineBrainWrapper, IStartable, ITickable, System.IDisposable>();
        builder.RegisterInstance(new MainCamera(mainCamera)).As<MainCamera>();
        builder.Register<VibrationManager>(Lifetime.Singleton).As<IInitializable, System.IDisposable>();
        builder.Register<GlobalEvents>(Lifetime.Singleton).As<GlobalEvents>();
        builder.Register<EnemiesRegistry>(Lifetime.Singleton).As<EnemiesRegistry>();
        builder.Register<CurrentLevel>(Lifetime.Singleton).As<CurrentLevel>();

        builder.RegisterFactory<SaveData>(resolver =>
        {
            return () => resolver.Resolve<SaveSystem>().GetSaveData();
        }, Lifetime.Singleton);

        builder.Register<TransitionsTableFactory>(Lifetime.Singleton);
        
        builder.RegisterFactory<TransitionsTable<CharacterState, CharacterEvent, CharacterStateData>>(resolver =>
        {
            var transitionsTableFactory = resolver.Resolve<TransitionsTableFactory>();
            var saveDataFactory = resolver.Resolve<System.Func<SaveData>>();
            var saveData = saveDataFactory();
            
            return () => transitionsTableFactory.Build(
                new CharacterConditions(),
                saveData.saveDataUnlockables.maxAttackChain.CurrentValue,
                saveData.saveDataUnlockables.maxAttackCrouchChain.CurrentValue);
        }, Lifetime.Singleton);
    }
}
