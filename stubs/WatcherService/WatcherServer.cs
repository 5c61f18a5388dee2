// Stand-in for the WatcherService (http://service.example/WatcherService.svc), a server that can't
// be had: it serves IWatcherService on this machine over HTTP, answering the SOAP 1.2,
// WS-Addressing 1.0 and WS-ReliableMessaging 2005/02 exchange that Client sends, with bodies
// written by the DataContractSerializer. Its data is a JSON file, read on every call and written
// back when an order is hidden.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;
using AlmeVo.ClientLib;

namespace AlmeVo.WatcherService
{
    /// <summary>
    /// The stand-in's data: users with passwords, orders, and tours by their three-digit code.
    /// </summary>
    public class WatcherData
    {
        public Dictionary<string, string> Users { get; set; } = new Dictionary<string, string>();
        public List<Order> Orders { get; set; } = new List<Order>();
        public Dictionary<int, TourDescription> Tours { get; set; } = new Dictionary<int, TourDescription>();
    }

    public class WatcherServer : IDisposable
    {
        static readonly XNamespace S = "http://www.w3.org/2003/05/soap-envelope";
        static readonly XNamespace A = "http://www.w3.org/2005/08/addressing";
        static readonly XNamespace R = "http://schemas.xmlsoap.org/ws/2005/02/rm";
        const string Tempuri = "http://tempuri.org/";
        const string ActionPrefix = Tempuri + "IWatcherService/";

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            IgnoreReadOnlyProperties = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        // A reliable sequence of one channel: the client's offered sequence for the replies, the
        // number of the last call, and the user logged in on it (null before LogIn and after LogOut).
        class Session
        {
            public string Offer;
            public string LastNumber;
            public string User;
        }

        readonly HttpListener _listener = new HttpListener();
        readonly string _dataPath;
        readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();

        public WatcherServer(string address, string dataPath)
        {
            Uri uri = new Uri(address);
            _listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
            _dataPath = dataPath;
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                XDocument request = XDocument.Load(context.Request.InputStream);
                int status = 200;
                XDocument reply = Answer(request, ref status);
                byte[] bytes = reply == null ? new byte[0] : Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
                context.Response.StatusCode = reply == null ? 202 : status;
                context.Response.ContentType = "application/soap+xml; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        XDocument Answer(XDocument request, ref int status)
        {
            XElement header = request.Root.Element(S + "Header");
            XElement body = request.Root.Element(S + "Body");
            string action = (string)header.Element(A + "Action");
            string messageId = (string)header.Element(A + "MessageID");

            if (action == R.NamespaceName + "/CreateSequence")
            {
                string id = "urn:uuid:" + Guid.NewGuid();
                string offer = (string)body.Element(R + "CreateSequence").Element(R + "Offer").Element(R + "Identifier");
                _sessions[id] = new Session { Offer = offer };
                return Envelope(R.NamespaceName + "/CreateSequenceResponse", messageId, null,
                    new XElement(R + "CreateSequenceResponse",
                        new XElement(R + "Identifier", id),
                        new XElement(R + "Accept", new XElement(R + "AcksTo", new XElement(A + "Address", (string)header.Element(A + "To"))))));
            }

            // A channel left idle asks for an acknowledgement of what it has sent (AckRequested
            // with no Sequence header) instead of making a call; an aborted one sends a one-way
            // SequenceTerminated fault with neither, which needs no answer.
            XElement sequence = header.Element(R + "Sequence");
            XElement ackRequested = header.Element(R + "AckRequested");
            if (sequence == null && ackRequested == null)
                return null;
            string sequenceId = (string)(sequence ?? ackRequested).Element(R + "Identifier");
            Session session = _sessions[sequenceId];
            if (sequence != null)
                session.LastNumber = (string)sequence.Element(R + "MessageNumber");
            XElement acknowledgement = new XElement(R + "SequenceAcknowledgement", new XElement(R + "Identifier", sequenceId),
                new XElement(R + "AcknowledgementRange", new XAttribute("Lower", 1), new XAttribute("Upper", session.LastNumber)));
            if (sequence == null)
                return Envelope(R.NamespaceName + "/SequenceAcknowledgement", messageId, new[] { acknowledgement }, null);
            XElement[] rm =
            {
                new XElement(R + "Sequence", new XElement(R + "Identifier", session.Offer), new XElement(R + "MessageNumber", session.LastNumber)),
                acknowledgement
            };

            string operation = action.Substring(ActionPrefix.Length);
            XElement call = body.Element(XName.Get(operation, Tempuri));
            XElement response = new XElement(XName.Get(operation + "Response", Tempuri));
            try
            {
                object result = Call(session, operation, call);
                if (result != null)
                {
                    XDocument resultDoc = new XDocument();
                    using (var writer = resultDoc.CreateWriter())
                    {
                        new DataContractSerializer(result.GetType(), operation + "Result", Tempuri).WriteObject(writer, result);
                    }
                    response.Add(resultDoc.Root);
                }
            }
            catch (FaultException ex)
            {
                status = 500;
                return Envelope(A.NamespaceName + "/soap/fault", messageId, rm,
                    new XElement(S + "Fault",
                        new XElement(S + "Code", new XElement(S + "Value", "s:Receiver")),
                        new XElement(S + "Reason", new XElement(S + "Text", new XAttribute(XNamespace.Xml + "lang", "ru-RU"), ex.Message))));
            }
            return Envelope(ActionPrefix + operation + "Response", messageId, rm, response);
        }

        object Call(Session session, string operation, XElement call)
        {
            WatcherData data = Load();
            if (operation == "LogIn")
            {
                string login = Arg<string>(call, "login");
                string password;
                if (login == null || !data.Users.TryGetValue(login, out password) || password != Arg<string>(call, "password"))
                    throw new FaultException("Неверное имя пользователя или пароль.");
                session.User = login;
                return null;
            }
            if (session.User == null)
                throw new FaultException("Вход не выполнен.");

            switch (operation)
            {
                case "LogOut":
                    session.User = null;
                    return null;
                case "GetOrders":
                    DateTime? from = Arg<DateTime?>(call, "from");
                    DateTime? to = Arg<DateTime?>(call, "to");
                    string filter = Arg<string>(call, "filter");
                    bool showHidden = Arg<bool>(call, "showHidden");
                    OrderCollection orders = new OrderCollection();
                    orders.AddRange(data.Orders
                        .Where(o => (from == null || o.CreateDate >= from) && (to == null || o.CreateDate <= to))
                        .Where(o => string.IsNullOrEmpty(filter) || new[] { o.UserName, o.Phone, o.Email }
                            .Any(s => s != null && s.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0))
                        .Where(o => showHidden || !o.IsProcessed)
                        .OrderByDescending(o => o.CreateDate));
                    return orders;
                case "HideOrder":
                    Order order = data.Orders.FirstOrDefault(o => o.Id == Arg<int>(call, "orderId"));
                    if (order == null)
                        throw new FaultException("Заказ не найден.");
                    order.IsProcessed = true;
                    File.WriteAllText(_dataPath, JsonSerializer.Serialize(data, JsonOptions));
                    return null;
                case "GetTourDescriptionByCode":
                    TourDescription tour;
                    if (!data.Tours.TryGetValue(Arg<int>(call, "code"), out tour))
                        throw new FaultException("Тур с таким кодом не найден.");
                    return tour;
                default:
                    throw new FaultException("Неизвестная операция " + operation + ".");
            }
        }

        WatcherData Load()
        {
            return JsonSerializer.Deserialize<WatcherData>(File.ReadAllText(_dataPath), JsonOptions);
        }

        static T Arg<T>(XElement call, string name)
        {
            XElement element = call.Element(XName.Get(name, Tempuri));
            return (T)new DataContractSerializer(typeof(T), name, Tempuri).ReadObject(element.CreateReader());
        }

        static XDocument Envelope(string action, string relatesTo, XElement[] headers, XElement content)
        {
            return new XDocument(new XElement(S + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", S), new XAttribute(XNamespace.Xmlns + "a", A), new XAttribute(XNamespace.Xmlns + "r", R),
                new XElement(S + "Header", headers,
                    new XElement(A + "Action", new XAttribute(S + "mustUnderstand", 1), action),
                    relatesTo == null ? null : new XElement(A + "RelatesTo", relatesTo)),
                new XElement(S + "Body", content)));
        }

        // A refusal sent back to the client as a SOAP fault with this text.
        class FaultException : Exception
        {
            public FaultException(string message) : base(message) { }
        }
    }
}
