/*
 * Carries a finished match's scores, rating, win points, gold and crate values, and records a time
 * two seconds after it is built.
 */
using UnityEngine;

public class MatchEndInfo
{
	[SerializeField]
	public int upscore;
	[SerializeField]
	public int downscore;
	[SerializeField]
	public int elo;
	[SerializeField]
	public int winpoint;
	[SerializeField]
	public int gold;
	[SerializeField]
	public int crate;

	[SerializeField]
	public float matchEndTime;
	
	public MatchEndInfo( int upscore, int downscore, int elo, int winpoint, int gold, int crate )
	{
		this.upscore = upscore;
		this.downscore = downscore;
		this.elo = elo;
		this.winpoint = winpoint;
		this.gold = gold;
		this.crate = crate;
		// Time.time plus 2 s, e.g. 100.0 becomes 102.0.
		matchEndTime = Time.time+2.0f;
	}
}
