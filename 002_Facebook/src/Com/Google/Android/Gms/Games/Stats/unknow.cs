/*
 * C# interfaces for Google Play Games stats: a stats loader returns a pending result, result types
 * expose a status, and a callback receives a result.
 */
using Com.Google.Android.Gms.Common.Api;
using UnityEngine;


namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats_LoadPlayerStatsResult : Result
	{
		PlayerStats getPlayerStats();
	}
	
	public interface Stats 
	{
		PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
	}
}


namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		Status getStatus();
	}
	
	public interface ResultCallback<R> where R: Result 
	{
		void onResult(R arg_Result_1);
	}
}
