/*
 * Keeps the saved best score and a post counter. SetScroe filters a score, updates and saves both,
 * and logs a post_score event to Google analytics.
 */
using UnityEngine;

public class OGLeaderboardDb {
	public int bestScore;
	public int numOfScoresPosted;
}

public class OGLeaderboard : BasePlugin, IOGLeaderboard {
	OGLeaderboardDb m_db;

	public override void Init () {
		m_db = TechMgr.Datastore.GetModel<OGLeaderboardDb> ();
	}

	// Posts the score when it beats the player's best (or always when isForcePost).
	public void SetScroe (int score, bool isForcePost) {
		if (!OGKey.EnableAllTech || !OGKey.EnableOGLeaderboard || m_db == null)
			return;

		// With best 50, a score of 40 is dropped. Forced, 40 is posted without lowering the best.
		// A score of 60 is posted and becomes the best. Each post adds one to numOfScoresPosted.
		if (score <= m_db.bestScore && !isForcePost)
			return;

		if (score > m_db.bestScore)
			m_db.bestScore = score;

		m_db.numOfScoresPosted++;
		TechMgr.Datastore.SaveModelToDisk<OGLeaderboardDb> ();

		TechMgr.Googleanalytics.LogIntParameterEvent ("post_score", "score", score);

		if (m_logEnabled)
			Debug.Log ("[OGLeaderboard] Score posted: " + score + ", best=[ " + m_db.bestScore + " ]");
	}
}
