/*
 * Wraps Firebase email sign-in and Realtime Database reads and writes behind a status interface
 * that callers poll. Each public operation sets isWorking true and clears haveErrors and
 * errorMessage. It then starts an asynchronous task whose continuation records the outcome in
 * those same fields and, for reads, stores the result in snapshot. Callers start one operation,
 * wait until isWorking turns false, then check haveErrors or read snapshot. All operations share
 * these fields, so starting a second one before the first finishes mixes their results. Initialize
 * must run first, and most database calls also need a signed-in user.
 */
using System.Globalization;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using UnityEngine;
using Firebase.Unity.Editor;

public class FirebaseZFHD : MonoBehaviour
{
    /// <summary>
    /// Set only by Initialize, and no other method here checks it, so callers read it to know that
    /// auth and database are ready.
    /// </summary>
    public bool isInitialized;

    [HideInInspector]
    public volatile bool isWorking;
    [HideInInspector]
    public bool haveErrors;
    [HideInInspector]
    public string errorMessage;
    [HideInInspector]
    public DataSnapshot snapshot;

    private FirebaseAuth auth;
    private DatabaseReference database;

    /// <summary>
    /// Must run before any other method, because they all dereference auth or database.
    /// </summary>
    public void Initialize()
    {
        auth = FirebaseAuth.DefaultInstance;
        // Sets the database URL used when running inside the Unity editor, before the root
        // reference is taken below.
        FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://game-database.example/");
        database = FirebaseDatabase.DefaultInstance.RootReference;
        isInitialized = true;
    }

    public void LoginUser(string email, string password)
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        // The continuation runs when sign-in finishes; on success the user becomes
        // auth.CurrentUser, whose UserId keys the per-user database paths.
        auth.SignInWithEmailAndPasswordAsync(email, password).ContinueWith(task => {
            if (task.IsFaulted)
            {
                // Flatten unwraps nested AggregateExceptions. When several FirebaseExceptions
                // appear, each overwrites errorMessage and the last one wins.
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        Debug.Log(GetErrorMessage((AuthError)firebaseEx.ErrorCode));
                        errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                    }
                }
                haveErrors = true;
                isWorking = false;
            }
            else if (task.IsCanceled)
            {
                // A canceled sign-in reports an error but leaves errorMessage empty.
                haveErrors = true;
                isWorking = false;
            }
            else
            {
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void CreateUser(string email, string password)
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        auth.CreateUserWithEmailAndPasswordAsync(email, password).ContinueWith(task => {
            if (task.IsFaulted)
            {
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        // Maps the registration error to localized text. EmailAlreadyInUse and
                        // WrongPassword share the oerrorlogin text, which the check after the loop
                        // relies on.
                        switch ((AuthError)firebaseEx.ErrorCode)
                        {
                            case AuthError.EmailAlreadyInUse:
                            case AuthError.WrongPassword:
                            {
                                errorMessage = Locale.GetDescription("oerrorlogin");
                                break;
                            }
                            case AuthError.WeakPassword:
                            {
                                errorMessage = Locale.GetDescription("oerrorpass");
                                break;
                            }
                            default:
                            {
                                errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                                break;
                            }
                        }
                    }
                }
                haveErrors = true;
                // A failure with the oerrorlogin text treats the account as existing and tries a
                // sign-in with the same credentials. LoginUser resets haveErrors and isWorking is
                // never set false on this path, so a poller sees only the sign-in outcome.
                // Example: registering an address already in use ends signed in if the password
                // matches.
                if (errorMessage == Locale.GetDescription("oerrorlogin"))
                    LoginUser(email, password);
                else
                    isWorking = false;
            }
            else if (task.IsCompleted)
            {
                // The new user is now auth.CurrentUser; the local copy of the result is not used
                // further.
                FirebaseUser newUser = task.Result;
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void CreateUserData(OnlineJSON.OnlineUser userData)
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        // JsonUtility serializes the serializable fields of userData, and SetRawJsonValueAsync
        // replaces the whole users/{uid} node with that object.
        string userJSON = JsonUtility.ToJson(userData);
        database.Child("users").Child(auth.CurrentUser.UserId).SetRawJsonValueAsync(userJSON).ContinueWith(task => {
            if (task.IsFaulted)
            {
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                    }
                }
                haveErrors = true;
                isWorking = false;
            }
            else if (task.IsCompleted)
            {
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void CreateZFHDData(OnlineJSON.ZFHDJSON zfhdData)
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        string userJSON = JsonUtility.ToJson(zfhdData);
        // Same flow as CreateUserData, but the serialized zfhdData replaces the whole zfhd/{uid}
        // node.
        database.Child("zfhd").Child(auth.CurrentUser.UserId).SetRawJsonValueAsync(userJSON).ContinueWith(task => {
            if (task.IsFaulted)
            {
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                    }
                }
                haveErrors = true;
                isWorking = false;
            }
            else if (task.IsCompleted)
            {
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void CheckUserData()
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        // Reads only the cntr child of the current user's node. A missing value still completes
        // successfully, with a snapshot whose Exists is false.
        database.Child("users").Child(auth.CurrentUser.UserId).Child("cntr").GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted)
            {
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                    }
                }
                haveErrors = true;
                isWorking = false;
            }
            else if (task.IsCompleted)
            {
                snapshot = task.Result;
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void CheckZFHDData()
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        // Reads only the day child of zfhd/{uid}, the same way CheckUserData reads cntr.
        database.Child("zfhd").Child(auth.CurrentUser.UserId).Child("day").GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted)
            {
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                    }
                }
                haveErrors = true;
                isWorking = false;
            }
            else if (task.IsCompleted)
            {
                snapshot = task.Result;
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void GetZFHDData()
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        // Reads the whole zfhd/{uid} node that CreateZFHDData writes.
        database.Child("zfhd").Child(auth.CurrentUser.UserId).GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted)
            {
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                    }
                }
                haveErrors = true;
                isWorking = false;
            }
            else if (task.IsCompleted)
            {
                snapshot = task.Result;
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void GetEnemies(int enemyCount)
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        // Builds a random start key with two decimals in invariant format, so the separator is
        // always a dot. Example: Random.value 0.3749 gives "0.37".
        string rnd = Random.value.ToString("F2", CultureInfo.InvariantCulture.NumberFormat);
        // Orders users by indx and returns at most enemyCount users whose indx sorts at or after
        // the random key. A key near the end of the range can yield fewer than enemyCount users.
        database.Child("users").OrderByChild("indx").LimitToFirst(enemyCount).StartAt(rnd).GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted)
            {
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                    }
                }
                haveErrors = true;
                isWorking = false;
            }
            else if (task.IsCompleted)
            {
                snapshot = task.Result;
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void GetEnemiesZFHD(string userID)
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        // Reads the zfhd node of the given user id rather than the current user's, so the path
        // does not depend on auth.CurrentUser.
        database.Child("zfhd").Child(userID).GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted)
            {
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                    }
                }
                haveErrors = true;
                isWorking = false;
            }
            else if (task.IsCompleted)
            {
                snapshot = task.Result;
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void GetVersion()
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        string verBranch = "";
        // Picks the root node holding the version data for this platform: va for Android, vi for
        // iPhone.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
            {
                verBranch = "va";
                break;
            }
            case RuntimePlatform.IPhonePlayer:
            {
                verBranch = "vi";
                break;
            }
            // The editors and other platforms read the Android branch.
            case RuntimePlatform.WindowsEditor:
            default:
            {
                verBranch = "va";
                break;
            }
        }
        database.Child(verBranch).GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted)
            {
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                    }
                }
                haveErrors = true;
                isWorking = false;
            }
            else if (task.IsCompleted)
            {
                snapshot = task.Result;
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void GetRatings()
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        // Ordering by sc and taking the last 20 keeps the 20 highest scores. The snapshot lists
        // them in ascending sc order, so the highest score comes last.
        database.Child("users").OrderByChild("sc").LimitToLast(20).GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted)
            {
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                    }
                }
                haveErrors = true;
                isWorking = false;
            }
            else if (task.IsCompleted)
            {
                snapshot = task.Result;
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void GetMyRating()
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        // Reads the whole users/{uid} node, including sc, into snapshot.
        database.Child("users").Child(auth.CurrentUser.UserId).GetValueAsync().ContinueWith(task => {
            if (task.IsFaulted)
            {
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                    }
                }
                haveErrors = true;
                isWorking = false;
            }
            else if (task.IsCompleted)
            {
                snapshot = task.Result;
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void SetMyRating(OnlineJSON.OnlineUser userData)
    {
        isWorking = true;
        haveErrors = false;
        errorMessage = "";

        // Writes only the sc child, so the other fields written by CreateUserData stay unchanged.
        database.Child("users").Child(auth.CurrentUser.UserId).Child("sc").SetValueAsync(userData.sc).ContinueWith(task => {
            if (task.IsFaulted)
            {
                foreach (System.Exception exception in task.Exception.Flatten().InnerExceptions)
                {
                    Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
                    if (firebaseEx != null)
                    {
                        errorMessage = GetErrorMessage((AuthError)firebaseEx.ErrorCode);
                    }
                }
                haveErrors = true;
                isWorking = false;
            }
            else if (task.IsCompleted)
            {
                haveErrors = false;
                isWorking = false;
            }
        });
    }

    public void LogOut()
    {
        // Signs out synchronously and leaves the status fields untouched. Calls that use
        // auth.CurrentUser need a new sign-in after this.
        auth.SignOut();
    }

    /// <summary>
    /// Turns an AuthError into display text. The three known codes map to localized strings by key.
    /// Any other code becomes a fixed prefix followed by the enum name, or by the number when the
    /// value has no named member. Database failures are routed through here as well.
    /// </summary>
    private static string GetErrorMessage(AuthError errorCode)
    {
        string error = "";
        switch (errorCode)
        {
            case AuthError.WrongPassword:
            {
                error = Locale.GetDescription("oerrorlogin");
                break;
            }
            case AuthError.EmailAlreadyInUse:
            {
                error = Locale.GetDescription("oerrorlogin");
                break;
            }
            case AuthError.WeakPassword:
            {
                error = Locale.GetDescription("oerrorpass");
                break;
            }
            default:
            {
                error = "Ошибка авторизации: " + errorCode;
                break;
            }
        }
        return error;
    }
}
