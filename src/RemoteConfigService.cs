/*
 * Copies remote config values into the public fields of a settings type by reflection. On loading
 * it subscribes to the config service's ConfigReceived event and applies the current values at
 * once, then applies them again on each later event. Each bool, int, float or string field is
 * looked up under its own name, with its current value passed as the fallback. Resuming the app
 * forces Unity's RemoteSettings to update.
 */
using System.Collections;
using System.Reflection;
using BestHTTP;
using Newtonsoft.Json;
using Shared.Scripts.Services.pribevex;
using UnityEngine;
using Zenject;

public class RemoteConfigService<TSettingsClass> : AsyncService, IApplicationSuspendHandler
{
	[Inject] protected NBSConfigService _configService;

	private TSettingsClass settings;

	protected override IEnumerator LoadRoutine()
	{
		_configService.ConfigReceived += HandleRemoteUpdate;
		// Applied right after subscribing, so values the config service already holds are used
		// without waiting for an event.
		HandleRemoteUpdate();
		yield return null;
	}


	void HandleRemoteUpdate()
	{
		if (CatGameGlobalSettings.RemoteSettingsLogs)
			Debug.Log("Received remote settings");

		FieldInfo[] allFields = typeof(TSettingsClass).GetFields();
		foreach (var field in allFields)
		{
			object newVal = null;
			var curVal = field.GetValue(settings);
			var fieldName = field.Name;

			
			if (field.FieldType == typeof(System.Boolean))
			{
				newVal = _configService.GetBool(fieldName, (bool) curVal);
			}
			else if (field.FieldType == typeof(System.Int32))
			{
				newVal = _configService.GetInt(fieldName, (int) curVal);
			}
			else if (field.FieldType == typeof(System.Single))
			{
				newVal = _configService.GetFloat(fieldName, (float) curVal);	
			}
			else if (field.FieldType == typeof(System.String))
			{
				newVal = _configService.GetString(fieldName, (string) curVal);
			}

			// newVal stays null for any other field type, and a null string result also leaves the
			// field unchanged.
			if (newVal != null)
			{
				field.SetValue(settings, newVal);
			}
		}
	}


	public void OnSuspend()
	{
	}



	public void OnResume()
	{
		RemoteSettings.ForceUpdate();
	}
}
