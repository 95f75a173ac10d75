/*
 * Shared singleton holding race settings: track id, player car id, auto-drive flag, laps, prize.
 */
using UnityEngine;

public class RaceInfo
{

	private static RaceInfo instance = new RaceInfo ();
	public int trackId;
	
	public int playerCarID;
	
	public bool isAutoDrive;
	
	public int lapNumber=1;
	
	public int prize = 1000;


	public static RaceInfo GetInstance ()
	{
		return instance;
	}
}
