using System.Collections;
using Shared.Scripts.Services;
using Shared.Scripts.Services.pribevex;
using Shared.Scripts.Utils;
using UnityEngine;
using Zenject;

public class BootSceneRoot : SceneRoot{

	//--- Fields ---
	[Inject]
	private ICurtains<CatCurtainsParams> _curtains;
    [Inject]
    private NBSConfigService _config;



	//--- Methods ---
    IEnumerator MergeHandler(NBSCloudSaveService.MergeBucketResult result, string remote, string local)
    {
        Debug.Log("Merge handler");
        result.Complete("Merged darta");
        yield break;
    }

	/// <summary>
	/// Remote settings are synced first, with 1f passed as the sync argument, so the version checks
	/// below read values fetched this session.
	/// </summary>
	protected override IEnumerator GoRoutine(){

        yield return _config.SyncConfig(1f);

        yield return new WaitForSeconds(1f);


        // A build below the major minimum, or on it and below the minor minimum, sends the player
        // to the update screen and skips the main scene.
        var build = System.Version.Parse(Application.version);
        if (build.Major < CatGameGlobalSettings.LowestMajorVersion)
        {
            _curtains.ChangeScene<ForceUpdateRoot>(null);
            yield break;
        }

        if (build.Major == CatGameGlobalSettings.LowestMajorVersion && build.Minor < CatGameGlobalSettings.LowestMinorVersion)
        {
            _curtains.ChangeScene<ForceUpdateRoot>(null);
            yield break;
        }

        // The cat stays hidden as the curtains open onto the main scene.
        _curtains.ChangeScene<CatSceneRoot>(new CatCurtainsParams{showCatOnOpen = false});



	}
}
