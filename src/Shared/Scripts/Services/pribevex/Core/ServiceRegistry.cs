/*
 * Holds the list of remote services and answers whether one may be used. ServiceAvailable first
 * checks that the name exists. It then treats unavailable and unknown as off, available as on, and
 * partial as a fresh random roll. The indexer returns the first entry with a matching name, or a
 * blank placeholder.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Shared.Scripts.Services.pribevex.Core
{
    [Serializable]
    public class ServiceRegistry
    {
        public ServiceInfo[] services = new ServiceInfo[] {};

        public bool HasServices => services.Length > 0;

        public bool ServiceAvailable(string serviceName)
        {
	        bool hasService = services.Any(s => s.name == serviceName);
	        if (!hasService)
	        {
		        return false;
	        }

	        var serv = this[serviceName];
	        if (serv.Status == ServiceInfo.eStatus.unavailable || serv.Status == ServiceInfo.eStatus.unknown)
	        {
		        return false;
	        }

	        if (serv.Status == ServiceInfo.eStatus.partial)
	        {
		        // Each call rolls again, so results can differ between calls; with
		        // percent_available 0.25, about one call in four returns true.
		        return UnityEngine.Random.Range(0f, 1f) < serv.percent_available;
	        }

	        return true;
        }
        
        public ServiceInfo this[string serviceName]
        {
	        get
	        {
		        foreach (var service in services)
		        {
			        if (service.name == serviceName)
			        {
				        return service;
			        }
		        }

		        // A fresh blank entry whose empty status maps to unknown, so it reads as
		        // unavailable with 0 percent.
		        return new ServiceInfo()
		               {
			               name = serviceName,
			               url = string.Empty,
			               status = string.Empty,
			               percent_available = 0
		               };
	        }
        }
    }
}
