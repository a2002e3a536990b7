// Stand-in for Firebase (App, Auth, Realtime Database) as the game calls it: a small working
// replacement that keeps one JSON tree in firebase.json in the data folder. Accounts (e-mail and
// password) live in the same store; the database URL is only recorded, never dialled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase
{
    public class FirebaseException : Exception
    {
        public int ErrorCode { get; private set; }
        public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
    }

    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        public string DatabaseUrl { get; internal set; }
    }

    /// <summary>The store: firebase.json in the data folder, read and written whole on each call.</summary>
    internal static class Store
    {
        static readonly object gate = new object();
        static string FilePath { get { return Path.Combine(UnityEngine.Application.dataPath, "firebase.json"); } }

        internal static T Use<T>(Func<JsonObject, T> action, bool write)
        {
            lock (gate)
            {
                JsonObject root = File.Exists(FilePath) ? (JsonObject)JsonNode.Parse(File.ReadAllText(FilePath)) : new JsonObject();
                T result = action(root);
                if (write) File.WriteAllText(FilePath, root.ToJsonString());
                return result;
            }
        }

        /// <summary>A database call: a store that can't be read or written fails the task, as a lost connection does.</summary>
        internal static Task<T> Call<T>(Func<JsonObject, T> action, bool write)
        {
            // Every task here, and every one the sign-in methods return, is already complete when
            // handed back; the SDK's tasks finish later, so code that checks IsCompleted straight
            // after the call sees true here and not there.
            try { return Task.FromResult(Use(action, write)); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
            {
                return Task.FromException<T>(new FirebaseException(1, "The database could not be reached: " + e.Message));
            }
        }

        internal static JsonObject Section(JsonObject root, string name)
        {
            if (!(root[name] is JsonObject o)) root[name] = o = new JsonObject();
            return o;
        }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(FirebaseApp app, string url) { app.DatabaseUrl = url; }
    }
}

namespace Firebase.Auth
{
    public enum AuthError
    {
        None = 0, Failure = 1, InvalidEmail = 11, WrongPassword = 12, UserNotFound = 14,
        EmailAlreadyInUse = 8, WeakPassword = 23, MissingEmail = 38, MissingPassword = 39
    }

    public sealed class FirebaseUser
    {
        public string UserId { get; internal set; }
        public string Email { get; internal set; }
    }

    /// <summary>E-mail and password accounts; the signed-in user is kept in the store, as the SDK keeps its session.</summary>
    public sealed class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        FirebaseUser current;
        bool known;

        FirebaseAuth() { UnityEngine.Runtime.Resetting += () => { current = null; known = false; }; }

        /// <summary>Kept in memory once known, as the SDK keeps its session; a new start reads it from the store.</summary>
        public FirebaseUser CurrentUser
        {
            get
            {
                if (!known)
                {
                    current = Store.Use(root =>
                    {
                        string uid = (string)root["session"];
                        JsonObject accounts = Store.Section(root, "accounts");
                        return uid != null && accounts[uid] != null ? new FirebaseUser { UserId = uid, Email = (string)accounts[uid]["email"] } : null;
                    }, false);
                    known = true;
                }
                return current;
            }
        }

        Task<FirebaseUser> SignedIn(Task<FirebaseUser> task)
        {
            if (task.Status == TaskStatus.RanToCompletion) { current = task.Result; known = true; }
            return task;
        }

        static string Hash(string password) { return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password))); }

        static Task<FirebaseUser> Fail(AuthError error, string message)
        {
            return Task.FromException<FirebaseUser>(new FirebaseException((int)error, message));
        }

        /// <summary>The service's own checks: a missing or malformed e-mail, a missing password.</summary>
        static Task<FirebaseUser> Check(string email, string password)
        {
            if (string.IsNullOrEmpty(email)) return Fail(AuthError.MissingEmail, "An email address must be provided.");
            int at = email.IndexOf('@');
            if (at <= 0 || at != email.LastIndexOf('@') || email.IndexOf('.', at) < at + 2 || email.EndsWith(".") || email.Contains(" "))
                return Fail(AuthError.InvalidEmail, "The email address is badly formatted.");
            if (string.IsNullOrEmpty(password)) return Fail(AuthError.MissingPassword, "A password must be provided.");
            return null;
        }

        static string FindUid(JsonObject accounts, string email)
        {
            return accounts.FirstOrDefault(a => string.Equals((string)a.Value["email"], email, StringComparison.OrdinalIgnoreCase)).Key;
        }

        public Task<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            Task<FirebaseUser> error = Check(email, password);
            if (error != null) return error;
            if (password.Length < 6) return Fail(AuthError.WeakPassword, "The given password is invalid.");
            return SignedIn(Store.Use(root =>
            {
                JsonObject accounts = Store.Section(root, "accounts");
                if (FindUid(accounts, email) != null) return Fail(AuthError.EmailAlreadyInUse, "The email address is already in use by another account.");
                // Derived from the e-mail, so the store's order is the same on every run.
                string uid = Hash(email.ToLowerInvariant()).Substring(0, 28).ToLowerInvariant();
                accounts[uid] = new JsonObject { ["email"] = email, ["password"] = Hash(password) };
                root["session"] = uid;
                return Task.FromResult(new FirebaseUser { UserId = uid, Email = email });
            }, true));
        }

        public Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            Task<FirebaseUser> error = Check(email, password);
            if (error != null) return error;
            return SignedIn(Store.Use(root =>
            {
                JsonObject accounts = Store.Section(root, "accounts");
                string uid = FindUid(accounts, email);
                if (uid == null) return Fail(AuthError.UserNotFound, "There is no user record corresponding to this identifier.");
                if ((string)accounts[uid]["password"] != Hash(password)) return Fail(AuthError.WrongPassword, "The password is invalid.");
                root["session"] = uid;
                return Task.FromResult(new FirebaseUser { UserId = uid, Email = (string)accounts[uid]["email"] });
            }, true));
        }

        public void SignOut()
        {
            current = null;
            known = true;
            Store.Use(root => root.Remove("session"), true);
        }
    }
}

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
        public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }
    }

    /// <summary>A read of a path with the Realtime Database's ordering and filters.</summary>
    public class Query
    {
        protected readonly string[] path;
        string orderKey;
        JsonNode start;
        bool hasStart;
        int first, last;

        internal Query(string[] path) { this.path = path; }

        Query With(Action<Query> change)
        {
            Query q = new Query(path) { orderKey = orderKey, start = start, hasStart = hasStart, first = first, last = last };
            change(q);
            return q;
        }
        public Query OrderByChild(string key) { return With(q => q.orderKey = key); }
        public Query StartAt(string value) { return With(q => { q.start = JsonValue.Create(value); q.hasStart = true; }); }
        public Query StartAt(double value) { return With(q => { q.start = JsonValue.Create(value); q.hasStart = true; }); }
        public Query LimitToFirst(int limit) { return With(q => q.first = limit); }
        public Query LimitToLast(int limit) { return With(q => q.last = limit); }

        internal static JsonNode Find(JsonObject root, string[] path)
        {
            JsonNode node = Store.Section(root, "database");
            foreach (string key in path)
            {
                if (node is JsonObject o) node = o[key];
                else if (node is JsonArray a && int.TryParse(key, out int i) && i >= 0 && i < a.Count) node = a[i];
                else return null;
            }
            return node;
        }

        /// <summary>Nulls, then false, true, numbers, strings, objects; ties by key.</summary>
        static int Rank(JsonNode v, out double number, out string text)
        {
            number = 0; text = null;
            if (v == null) return 0;
            switch (v.GetValueKind())
            {
                case JsonValueKind.False: return 1;
                case JsonValueKind.True: return 2;
                case JsonValueKind.Number: number = v.GetValue<double>(); return 3;
                case JsonValueKind.String: text = v.GetValue<string>(); return 4;
            }
            return 5;
        }

        static int Compare(JsonNode a, JsonNode b)
        {
            int ra = Rank(a, out double na, out string sa), rb = Rank(b, out double nb, out string sb);
            if (ra != rb) return ra.CompareTo(rb);
            if (ra == 3) return na.CompareTo(nb);
            if (ra == 4) return string.CompareOrdinal(sa, sb);
            return 0;
        }

        static JsonNode Normalize(JsonNode n) { return n == null ? null : JsonNode.Parse(n.ToJsonString()); }

        public Task<DataSnapshot> GetValueAsync()
        {
            return Store.Call(root =>
            {
                JsonNode node = Normalize(Find(root, path));
                string key = path.Length > 0 ? path[path.Length - 1] : null;
                if (orderKey == null && !hasStart && first == 0 && last == 0) return new DataSnapshot(key, node);
                var children = new List<KeyValuePair<string, JsonNode>>();
                if (node is JsonObject o) children.AddRange(o.Select(p => new KeyValuePair<string, JsonNode>(p.Key, p.Value)));
                if (node is JsonArray a) children.AddRange(a.Select((v, i) => new KeyValuePair<string, JsonNode>(i.ToString(), v)));
                // Without OrderByChild, children are ranked by their key as a string, so "10"
                // comes before "2"; the Realtime Database puts keys that parse as 32-bit integers
                // first, in numeric order, then the rest. The tie-break below compares keys the
                // same ordinal way.
                Func<KeyValuePair<string, JsonNode>, JsonNode> by = c => orderKey == null ? JsonValue.Create(c.Key) : (c.Value as JsonObject)?[orderKey];
                children.Sort((x, y) => { int c = Compare(by(x), by(y)); return c != 0 ? c : string.CompareOrdinal(x.Key, y.Key); });
                if (hasStart) children = children.Where(c => Compare(by(c), start) >= 0).ToList();
                if (first > 0) children = children.Take(first).ToList();
                if (last > 0) children = children.Skip(Math.Max(0, children.Count - last)).ToList();
                var result = new JsonObject();
                foreach (var c in children) result[c.Key] = Normalize(c.Value);
                return new DataSnapshot(key, children.Count > 0 ? result : null, children.Select(c => c.Key).ToList());
            }, false);
        }
    }

    public sealed class DatabaseReference : Query
    {
        internal DatabaseReference(string[] path) : base(path) { }
        public string Key { get { return path.Length > 0 ? path[path.Length - 1] : null; } }

        public DatabaseReference Child(string pathString)
        {
            if (string.IsNullOrEmpty(pathString)) throw new ArgumentException("Can't pass null for argument 'pathString' in child()");
            // Segments are not checked here, so keys holding '.', '#', '$', '[' or ']' are stored
            // as given, while the SDK rejects them.
            return new DatabaseReference(path.Concat(pathString.Split('/').Where(p => p.Length > 0)).ToArray());
        }

        Task Set(JsonNode value)
        {
            return Store.Call(root =>
            {
                JsonNode node = Store.Section(root, "database");
                for (int i = 0; i < path.Length - 1; i++)
                {
                    JsonObject o = node as JsonObject;
                    if (o == null) break;
                    if (!(o[path[i]] is JsonObject next)) o[path[i]] = next = new JsonObject();
                    node = next;
                }
                if (path.Length == 0) root["database"] = value ?? new JsonObject();
                else if (node is JsonObject parent) { if (value == null) parent.Remove(path[path.Length - 1]); else parent[path[path.Length - 1]] = value; }
                return 0;
            }, true);
        }

        public Task SetRawJsonValueAsync(string json) { return Set(json == null ? null : JsonNode.Parse(json)); }
        /// <summary>
        /// Any object System.Text.Json can serialize is stored, by its public properties; the SDK's
        /// SetValueAsync takes only strings, numbers, bools, dictionaries and lists.
        /// </summary>
        public Task SetValueAsync(object value) { return Set(value == null ? null : JsonSerializer.SerializeToNode(value)); }
        public Task RemoveValueAsync() { return Set(null); }
    }

    public sealed class DataSnapshot
    {
        readonly JsonNode node;
        readonly List<string> order;
        internal DataSnapshot(string key, JsonNode node, List<string> order = null) { Key = key; this.node = node; this.order = order; }

        public string Key { get; private set; }
        public bool Exists { get { return node != null; } }
        public bool HasChildren { get { return ChildrenCount > 0; } }
        public long ChildrenCount { get { return node is JsonObject o ? o.Count : node is JsonArray a ? a.Count : 0; } }

        /// <summary>Children in the query's order, else by key.</summary>
        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                if (node is JsonArray a) return a.Select((v, i) => new DataSnapshot(i.ToString(), v));
                if (!(node is JsonObject o)) return Enumerable.Empty<DataSnapshot>();
                // Ordinal key order puts "10" before "2"; a Realtime Database snapshot lists
                // integer keys first, in numeric order.
                IEnumerable<string> keys = (IEnumerable<string>)order ?? o.Select(p => p.Key).OrderBy(k => k, StringComparer.Ordinal);
                return keys.Select(k => new DataSnapshot(k, o[k])).ToList();
            }
        }

        public DataSnapshot Child(string path)
        {
            JsonNode n = node;
            foreach (string key in path.Split('/'))
                n = n is JsonObject o ? o[key] : n is JsonArray a && int.TryParse(key, out int i) && i < a.Count ? a[i] : null;
            return new DataSnapshot(path.Split('/').Last(), n);
        }

        /// <summary>long, double, bool or string for a leaf; a dictionary or list for the rest.</summary>
        public object Value { get { return ToValue(node); } }

        static object ToValue(JsonNode n)
        {
            switch (n)
            {
                case null: return null;
                case JsonObject o: return o.ToDictionary(p => p.Key, p => ToValue(p.Value));
                case JsonArray a: return a.Select(ToValue).ToList();
            }
            switch (n.GetValueKind())
            {
                case JsonValueKind.Number: return n.ToJsonString().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 ? (object)n.GetValue<long>() : n.GetValue<double>();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return n.GetValue<string>();
            }
        }

        public string GetRawJsonValue() { return node == null ? null : node.ToJsonString(); }
    }
}
