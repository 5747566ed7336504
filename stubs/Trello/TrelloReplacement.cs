// Stand-in for Trello's REST API (https://api.trello.com/1/), only the calls FeedbackSender makes: served on 127.0.0.1, it keeps the cards it is sent in memory and answers from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Trello
{
    public record Member(string id, string username, string fullName);

    public record Label(string id, string name);

    public record Attachment(string id, string name, string url, int bytes);

    public record Card(string id, string name, string desc, string url, string[] idMembers, List<Label> labels, List<Attachment> attachments);

    // Started by whoever needs it, on a free port, with the members (user names) of its board.
    public sealed class TrelloReplacement : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        public List<Member> Members { get; }
        public List<Card> Cards { get; } = new List<Card>();
        public string Address { get; }
        public string APIAddress => Address + "1/";

        public TrelloReplacement(params string[] usernames)
        {
            Members = usernames.Select(name => new Member(NewId(), name, name)).ToList();
            TcpListener port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            listener.Prefixes.Add(Address);
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            listener.Close();
        }

        static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 24);

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                // Only the method and path are matched; query parameters are never read. Trello
                // itself requires a valid key and token on every call and answers 401 without
                // them.
                object reply = Reply(context.Request.HttpMethod, context.Request.Url.AbsolutePath.Trim('/').Split('/'), ReadForm(context.Request));
                context.Response.StatusCode = reply == null ? 404 : 200;
                context.Response.ContentType = reply == null ? "text/plain" : "application/json";
                context.Response.Close(Encoding.UTF8.GetBytes(reply == null ? "The requested resource was not found." : JsonSerializer.Serialize(reply)), false);
            }
        }

        object Reply(string method, string[] path, Dictionary<string, string> form)
        {
            switch ((method, path))
            {
                case ("GET", ["1", "members", string username]):
                    return Members.Find(m => m.username == username);
                case ("POST", ["1", "cards"]):
                    string id = NewId();
                    // No list is required and the card's link points back at this server. Trello
                    // requires idList when creating a card and links cards to its own site.
                    Card card = new Card(id, form.GetValueOrDefault("name", ""), form.GetValueOrDefault("desc", ""), Address + "c/" + id,
                        form.GetValueOrDefault("idMembers", "").Split(',', StringSplitOptions.RemoveEmptyEntries), new List<Label>(), new List<Attachment>());
                    Cards.Add(card);
                    return card;
                case ("POST", ["1", "cards", string cardId, "labels"]) when Cards.Find(c => c.id == cardId) is Card labelled:
                    Label label = new Label(NewId(), form.GetValueOrDefault("name", ""));
                    labelled.labels.Add(label);
                    return label;
                case ("POST", ["1", "cards", string cardId, "attachments"]) when Cards.Find(c => c.id == cardId) is Card attachedTo:
                    string fileName = form.GetValueOrDefault("filename", "file");
                    Attachment attachment = new Attachment(NewId(), fileName, attachedTo.url + "/" + fileName, Encoding.UTF8.GetByteCount(form.GetValueOrDefault("file", "")));
                    attachedTo.attachments.Add(attachment);
                    return attachment;
            }
            return null;
        }

        // The fields of a multipart/form-data body (as WWWForm posts them); a file's name is kept under "filename".
        static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            if (!request.HasEntityBody)
            {
                return form;
            }
            string boundary = "--" + request.ContentType.Split("boundary=")[1].Trim('"');
            string body = new StreamReader(request.InputStream).ReadToEnd();
            foreach (string part in body.Split(boundary).Skip(1).SkipLast(1))
            {
                string[] headAndValue = part.Split("\r\n\r\n", 2);
                form[Regex.Match(headAndValue[0], "; name=\"?([^\";\r]+)").Groups[1].Value] = headAndValue[1].Substring(0, headAndValue[1].Length - 2);
                Match file = Regex.Match(headAndValue[0], "; filename=\"?([^\";\r]+)");
                if (file.Success)
                {
                    form["filename"] = file.Groups[1].Value;
                }
            }
            return form;
        }
    }
}
