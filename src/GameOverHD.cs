using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Game-over screen. It pauses the game, scores the run, updates highscore and lifetime totals, and
/// saves.
/// </summary>
public class GameOverHD : MonoBehaviour {
	public UI ui;
	public Text info;
	public Text days;
	public Text killed;
	public Text dead;
	public Text score;
	public Text highscore;
	public string reason;
	private int idays;
	private int ikilled;
	private int idead;
	private int iscore;
	// Use this for initialization
	void Start () {
		// Freezes scaled time. Anything after this that uses scaled time, such as WaitForSeconds,
		// will stall.
		Time.timeScale = 0;
		// An unknown reason leaves the info text unchanged.
		switch(reason) {
		case "Food":
			info.text = Locale.GetDescription("youdiedhunger");
			break;
		case "Water":
			info.text = Locale.GetDescription("youdiedthirst");
			break;
		case "Zombie":
			info.text = Locale.GetDescription("eatbrains");
			break;
		}
		ikilled = ui.xml.zfhdxml.killed;
		idead = ui.xml.zfhdxml.dead;
		idays = ui.xml.zfhdxml.day;
		// Score is days × (kills − deaths). For example, 5 days, 40 kills and 2 deaths give 5*38 =
		// 190. It goes negative if deaths exceed kills.
		iscore = idays * ikilled - idays * idead;
		killed.text = Locale.GetDescription("zkilled") + ": " + ikilled;
		dead.text = Locale.GetDescription("pdied") + ": " + idead;
		days.text = Locale.GetDescription("dayslived") + ": " + idays;
		score.text = Locale.GetDescription("totalscore") + ": " + iscore;
		
		// Uses >= so tying the highscore still marks it new.
		if(iscore >= ui.xml.zfhdxml.highscore) {
			ui.xml.zfhdxml.highscore = iscore;
			highscore.enabled = true;
			ui.xml.zfhdxml.newhighscore = true;
		}
		else
		{
			highscore.enabled = false;
		}

		// Lifetime totals are added once per Start, so re-running Start would count the run twice.
		ui.xml.zfhdxml.totaldays += idays;
		ui.xml.zfhdxml.totalkilled += ikilled;
		ui.xml.zfhdxml.totaldead += idead;
		ui.xml.GameOverData();
	}

	public void GotoMain () {
		ui.QuitYes();
	}

	/// <summary>
	/// Captures the current screen to a PNG and shares it with the score text through an Android
	/// intent.
	/// </summary>
	public void DoShare() {
		ui.sound.PlayOneShot(ui.click);
		// iOS has no Android intents; its share captures the finished frame.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			StartCoroutine (iOSShare ());
			return;
		}
		string path = System.IO.Path.Combine (Application.persistentDataPath, "shared.png");
		string url = "https://play.google.com/store/apps/details?id=com.norravo.zombieforesthd";
		//Instantiate the Texture2D object the same size as the screen 
		Texture2D screenTexture = 
			new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
		//Read the pixels in the Rect starting at 0,0 and ending at the screen's width and height
		screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		// ReadPixels runs outside WaitForEndOfFrame here, so the capture reflects whatever the
		// buffer holds at button time.
		screenTexture.Apply();
		//Write the bytes to the file
		System.IO.File.WriteAllBytes(path, screenTexture.EncodeToPNG());
		Destroy(screenTexture);
		string sharetext = Locale.GetDescription("sharetext") + " " + iscore + ". " + Locale.GetDescription("sharejoin") + " " + url;
		AndroidShare (sharetext, path, url, "Zombie Forest HD");
	}
	
	/// <summary>
	/// Waits for the end of frame before ReadPixels so the finished frame is captured.
	/// </summary>
	IEnumerator iOSShare() {
		yield return new WaitForEndOfFrame();
		string path = System.IO.Path.Combine (Application.persistentDataPath, "shared.png");
		string text = Locale.GetDescription("sharetext") + " " + iscore + ". " + Locale.GetDescription("sharejoin");
		Texture2D screenTexture = new Texture2D(Screen.width, Screen.height);
		screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenTexture.Apply();
		System.IO.File.WriteAllBytes(path, screenTexture.EncodeToPNG());
		// To avoid memory leaks
		Destroy(screenTexture);
		NativeShare.Share(text, path, null, "", "text/html", false, "Select sharing app");
	}

	public void AndroidShare(string shareText, string imagePath, string url, string subject = "")
	{
		// create intent to share object
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		
		// create file object of the image that was saved to device when screenshot was taken
		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		// set image share type
		intentObject.Call<AndroidJavaObject>("setType", "image/png");
		// add body of post
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
		
		// convert share intent into Unity activity
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		
		// invoke share intent
		AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
		currentActivity.Call("startActivity", chooser);
	}
}
