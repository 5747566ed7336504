/*
 * Files a feedback report as a Trello card through a chain of HTTP requests run as one coroutine:
 * an optional member lookup, card creation, a label, and then an attachment holding a copy of the
 * game log. Each step waits for its request to finish. The first failing request stores its
 * message in Error and ends the chain, so Card can already be set when Error is also set. Callers
 * run Send with StartCoroutine, wait for it, and then read Error and Card.
 */
namespace Handelabra.OneDeckDungeon.View
{
	using UnityEngine;
	using System.Collections;
	using JsonFx.Json;
	
    public class FeedbackSender
    {
        // Trello's REST API; the tests point it at the replacement in stubs/Trello.
        public static string TrelloAPIURL = "https://api.trello.com/1/";

        /// <summary>
        /// Set once the card request succeeds; stays null if the chain stops before that point.
        /// </summary>
        public TrelloCard Card { get; private set; }

        public string Error { get; private set; }

        // Makes a Trello card: the subject as its name, the details as its description, the label, the member (when named) and the log file.
        public IEnumerator Send(string trelloName, string subject, string details, string labelName)
        {
            WWWForm cardForm = new WWWForm();
            cardForm.AddField("name", subject);
            cardForm.AddField("desc", details);

            // A non-empty name is resolved to a member id so the card is assigned to that member;
            // a null or empty name skips the lookup and its request.
            if (!string.IsNullOrEmpty(trelloName))
            {
                WWW memberRequest = new WWW(TrelloAPIURL + "members/" + trelloName);
                yield return memberRequest;
                if (memberRequest.error != null)
                {
                    Error = memberRequest.error;
                    yield break;
                }
                TrelloMember member = JsonReader.Deserialize<TrelloMember>(memberRequest.text);
                cardForm.AddField("idMembers", member.id);
            }

            WWW cardRequest = new WWW(TrelloAPIURL + "cards", cardForm);
            yield return cardRequest;
            if (cardRequest.error != null)
            {
                Error = cardRequest.error;
                yield break;
            }
            Card = JsonReader.Deserialize<TrelloCard>(cardRequest.text);

            WWWForm labelForm = new WWWForm();
            labelForm.AddField("name", labelName);
            WWW labelRequest = new WWW(TrelloAPIURL + "cards/" + Card.id + "/labels", labelForm);
            yield return labelRequest;
            if (labelRequest.error != null)
            {
                Error = labelRequest.error;
                yield break;
            }
            TrelloLabel label = JsonReader.Deserialize<TrelloLabel>(labelRequest.text);
            Debug.Log("Trello card " + Card.url + " labelled " + label.name);

            // The log is copied and then read back through a file URL; if that read fails, the
            // attachment step is skipped and Error stays null.
            GameSerializer.CopyLogFile();
            WWW log = new WWW("file://" + GameSerializer.GetLogCopyFilePath());
            yield return log;
            if (log.error == null)
            {
                WWWForm attachmentForm = new WWWForm();
                attachmentForm.AddBinaryData("file", log.bytes, GameConstants.LogFilename);
                WWW attachmentRequest = new WWW(TrelloAPIURL + "cards/" + Card.id + "/attachments", attachmentForm);
                yield return attachmentRequest;
                if (attachmentRequest.error != null)
                {
                    Error = attachmentRequest.error;
                    yield break;
                }
                TrelloAttachment attachment = JsonReader.Deserialize<TrelloAttachment>(attachmentRequest.text);
                Debug.Log("Trello card " + Card.url + " has " + attachment.name + " at " + attachment.url);
            }
        }
	}
}
