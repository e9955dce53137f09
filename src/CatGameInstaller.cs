/*
 * Bindings fall into four groups: the scene director and push service, the async services that are
 * registered under AsyncService as well as their own contract, plain singletons created on demand,
 * and instances already on this object or in the curtains scene.
 */
using CatGame.Scripts.Audio;
using Shared.Scripts;
using Shared.Scripts.Achievements;
using Shared.Scripts.Services;
using Shared.Scripts.Services.pribevex;
using Shared.Scripts.Services.pribevex.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

/// <summary>
/// The composition root, on the persistent GameRoot object: binds every service that an [Inject]
/// field asks for.
/// </summary>
public class CatGameInstaller : MonoInstaller
{
	[SerializeField]
	private CoroutineRunner _coroutineRunner;
	[SerializeField]
	private NBSConnectionList _connections;
	[SerializeField]
	private CatGameAchievementNotificationRoot _achievementPopup;

	public override void InstallBindings()
	{
		Container.BindInterfacesAndSelfTo<SceneDirector>().AsSingle();
		Container.BindInterfacesTo<PushWooshService>().AsSingle();

		// ServicesRoot loads these in this order, as each needs the ones before it.
		BindService<INBSService, NBSService>();
		BindService<NBSConfigService, NBSConfigService>();
		BindService<NBSCloudSaveService, NBSCloudSaveService>();
		BindService<LocalisationService, LocalisationService>();
		BindService<UserService, UserService>();
		// One RemoteConfigService instance serves three contracts: an async service to load, a
		// suspend handler, and its own type.
		Container.Bind(typeof(AsyncService), typeof(IApplicationSuspendHandler), typeof(RemoteConfigService<CatGameGlobalSettings>))
		         .To<RemoteConfigService<CatGameGlobalSettings>>().AsSingle();

		Container.Bind<AssetBundleService>().AsSingle();
		Container.Bind<MusicService>().AsSingle();
		Container.Bind<CatSFXService>().AsSingle();
		Container.Bind<BackButtonManager>().AsSingle();
		Container.Bind<DialogService>().AsSingle();
		Container.Bind<FacebookService>().AsSingle();
		Container.Bind<AchievementService>().AsSingle();
		Container.Bind<AmplitudeAnalytics>().AsSingle();

		Container.Bind<CoroutineRunner>().FromInstance(_coroutineRunner);
		Container.Bind<NBSConnectionList>().FromInstance(_connections);
		// The popup is also bound as IInitializable, so the container calls its Initialize once
		// bindings are resolved.
		Container.Bind(typeof(IInitializable), typeof(AchievementNotificationRoot)).FromInstance(_achievementPopup);

		// The curtains scene is loaded additively during binding. Its first root object is kept
		// across scene loads, and that object's CatCurtainsScene component becomes the ICurtains
		// for every scene.
		SceneManager.LoadScene(CatCurtainsScene.SceneName, LoadSceneMode.Additive);
		var curtains = SceneManager.GetSceneByName(CatCurtainsScene.SceneName).GetRootGameObjects()[0];
		DontDestroyOnLoad(curtains);
		Container.Bind<ICurtains<CatCurtainsParams>>().FromInstance(curtains.GetComponent<CatCurtainsScene>());
	}

	private void BindService<TContract, TService>() where TService : AsyncService
	{
		// AsSingle makes each service one instance that is shared by both contracts. Because many
		// types are bound to AsyncService, the container keeps them all under that one contract.
		Container.Bind(typeof(AsyncService), typeof(TContract)).To<TService>().AsSingle();
	}
}
