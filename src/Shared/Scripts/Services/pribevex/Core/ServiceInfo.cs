/*
 * Describes one remote service entry as read from JSON, with its status kept as text. Status maps
 * the three known strings to the enum and anything else, including null, to unknown.
 * PercentAvailable gives the stored fraction for partial, 1 for available and 0 otherwise.
 */
using System;
using UnityEngine;

namespace Shared.Scripts.Services.pribevex.Core
{
	[Serializable]
	public class ServiceInfo
	{
		[Serializable]
		public enum eStatus
		{
			unknown,
			unavailable,
			partial,
			available
		}

		public String status;
		public String name;
		public String url;
		public float  percent_available;

		public float PercentAvailable
		{
			get
			{
				switch (Status)
				{
					case eStatus.partial:
						// Only partial uses the stored percent; e.g. "available" with
						// percent_available 0.3 still reports 1.
						return percent_available;
					case eStatus.available:
						return 1;
						
					default: 
						return 0;
				}
			}
		}
		
		public eStatus Status
		{
			get
			{
				switch (status)
				{
					case "unavailable":
						return eStatus.unavailable;
						
					case "partial":
						return eStatus.partial;
						
					case "available":
						return eStatus.available;
						
					default: 
						return eStatus.unknown;
				}
			}
		}
	}
}
