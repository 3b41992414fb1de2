/*
 * Sends the saved feedback comment with the sku as a form POST to serverApiPath/feedback, adding
 * the api_key header to the form's own headers. db.numOfPendingFeedbacksToServer marks whether a
 * send is owed. isPerformingPost keeps a second send from starting while one is in flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class OGRateUs
{
    // Posts the pending feedback (db.comments) to the OGServer; kept pending until the server takes it.
    IEnumerator SendPendingFeedbackCoroutine()
    {
        if (isPerformingPost || db == null || string.IsNullOrEmpty(serverApiPath))
            yield break;

        if (db.numOfPendingFeedbacksToServer <= 0 || string.IsNullOrEmpty(db.comments))
            yield break;

        isPerformingPost = true;

        // Snapshot of the text being sent, since db.comments may change during the request.
        string comment = db.comments;

        WWWForm form = new WWWForm();
        form.AddField("sku", sku);
        form.AddField("comment", comment);

        Dictionary<string, string> headers = new Dictionary<string, string>(form.headers);
        headers.Add("api_key", OGKey.OGServerApiKey);

        using (WWW www = new WWW(serverApiPath + "/feedback", form.data, headers))
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                // If the comment was edited mid-request, the server got the old text, so one send
                // stays owed and the coroutine restarts below. A failed request leaves the counter
                // as it was.
                if (db.comments == comment)
                    db.numOfPendingFeedbacksToServer = 0;
                else
                    db.numOfPendingFeedbacksToServer = 1;

                TechMgr.Datastore.SaveModelToDisk<OGRateUsDb>();

                if (m_logEnabled)
                    Debug.Log("[OGRateUs] Feedback sent to server: " + comment);
            }
            else if (m_logEnabled)
            {
                Debug.LogWarning("[OGRateUs] Failed to send feedback, will retry on resume. www.error = " + www.error);
            }
        }

        // Cleared before the restart, or the new run would stop at its own guard.
        isPerformingPost = false;

        if (db.numOfPendingFeedbacksToServer > 0 && db.comments != comment)
            StartCoroutine(SendPendingFeedbackCoroutine());
    }
}
