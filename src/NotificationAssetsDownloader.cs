/*
 * Downloads a notification folder of one JSON text and several images. Its URL is built from
 * GTMParameters.NotificationAssetsURL, the serialized prefix and the folder name. The JSON is
 * stored in DeviceData.NotificationJsonString and the images in the persistent data path. iOS
 * fetches a thumbnail, and other platforms fetch a background and a big picture, each through its
 * own HttpRequest added in Awake. DeviceData.NotifFolderToDownload stays set until the JSON
 * arrives, so Start resumes an unfinished download on the next launch.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;

public class NotificationAssetsDownloader : MonoBehaviour
{
	/// <summary>
	/// Empty while a download is pending or after DisableAllNotifications.
	/// </summary>
	public string JsonString
	{
		get
		{
			return DeviceData.NotificationJsonString;
		}
	}

	private void Awake()
	{
		// The requests are components on this GameObject and are reused for every download. Which
		// requests exist depends on the platform, matching the branch in DownloadAssetsIfNeeded.
		this.jsonRequest = base.gameObject.AddComponent<HttpRequest>();
		if (PlatformRecognition.IsIOSMobile)
		{
			this.thumbnailRequest = base.gameObject.AddComponent<HttpRequest>();
			return;
		}
		this.bigPictureRequest = base.gameObject.AddComponent<HttpRequest>();
		this.backgroundRequest = base.gameObject.AddComponent<HttpRequest>();
	}

	private void Start()
	{
		if (!string.IsNullOrEmpty(DeviceData.NotifFolderToDownload))
		{
			this.DownloadAssetsIfNeeded(DeviceData.NotifFolderToDownload);
		}
	}

	/// <summary>
	/// Clearing the pending folder stops Start from downloading it again. File.Delete does nothing
	/// when a file is missing, so this can run before anything was downloaded.
	/// </summary>
	public void DisableAllNotifications()
	{
		string backgroundPath = Path.Combine(Application.persistentDataPath, BACKGROUND_FILENAME);
		string bigPicturePath = Path.Combine(Application.persistentDataPath, BIGPICTURE_FILENAME);
		DeviceData.NotificationJsonString = string.Empty;
		DeviceData.NotifFolderToDownload = string.Empty;
		File.Delete(backgroundPath);
		File.Delete(bigPicturePath);
	}

	public void DownloadAssetsIfNeeded(string folder)
	{
		string folderUrl = CommonMethods.CombineUrl(GTMParameters.NotificationAssetsURL, this.gameS3Prefix);
		folderUrl = CommonMethods.CombineUrl(folderUrl, folder);
		this.folderName = folder;
		// The folder is recorded as pending before the cache check. OnJsonDownloaded clears it
		// only after a successful JSON download.
		DeviceData.NotifFolderToDownload = folder;
		string jsonUrl = CommonMethods.CombineUrl(folderUrl, JSON_URN);
		string bigPictureUrl = CommonMethods.CombineUrl(folderUrl, BIGPICTURE_FILENAME);
		string backgroundUrl = CommonMethods.CombineUrl(folderUrl, BACKGROUND_FILENAME);
		string thumbnailUrl = CommonMethods.CombineUrl(folderUrl, THUMBNAIL_IOS_FILENAME);
		string jsonString = DeviceData.NotificationJsonString;
		string backgroundPath = Path.Combine(Application.persistentDataPath, BACKGROUND_FILENAME);
		string bigPicturePath = Path.Combine(Application.persistentDataPath, BIGPICTURE_FILENAME);
		string thumbnailPath = Path.Combine(Application.persistentDataPath, THUMBNAIL_IOS_FILENAME);
		// The download is skipped only when this folder was the last one fetched, its JSON is
		// stored and the background image exists on disk.
		if (DeviceData.NotifLastDownloadedFolder.Equals(this.folderName) && !string.IsNullOrEmpty(jsonString) && File.Exists(backgroundPath))
		{
			return;
		}
		Debug.Log("NotificationAssets: Downloading json from " + jsonUrl);
		// Old JSON and images are removed before the new requests start. NotificationJsonString
		// stays empty until the new JSON arrives.
		DeviceData.NotificationJsonString = string.Empty;
		File.Delete(backgroundPath);
		File.Delete(bigPicturePath);
		this.jsonRequest.OnRequestFinished = this.OnJsonDownloaded;
		// The JSON and image requests run independently. They can finish in any order, and any one
		// of them can fail while the others succeed.
		this.jsonRequest.SendRequest(jsonUrl, 30f, null);
		if (PlatformRecognition.IsIOSMobile)
		{
			this.thumbnailRequest.OnRequestFinished = this.OnThumbnailPictureDownloaded;
			this.thumbnailRequest.SendRequest(thumbnailUrl, 30f, null);
			return;
		}
		this.backgroundRequest.OnRequestFinished = this.OnBackgroundDownloaded;
		this.backgroundRequest.SendRequest(backgroundUrl, 30f, null);
		this.bigPictureRequest.OnRequestFinished = this.OnBigPictureDownloaded;
		this.bigPictureRequest.SendRequest(bigPictureUrl, 30f, null);
	}

	private void OnJsonDownloaded()
	{
		// Only a successful JSON download marks the folder as fetched. After a failure the pending
		// folder stays set, so the next Start tries it again.
		bool isSuccess = this.jsonRequest.p_error == HttpRequest.RequestError.NONE;
		if (isSuccess)
		{
			DeviceData.NotifLastDownloadedFolder = this.folderName;
			DeviceData.NotifFolderToDownload = string.Empty;
			string notificationJsonString = Encoding.UTF8.GetString(this.jsonRequest.p_fileData);
			DeviceData.NotificationJsonString = notificationJsonString;
			Debug.Log("NotificationAssets: json downloaded");
			return;
		}
		Debug.LogWarning("NotificationAssets: Cannot download json " + this.jsonRequest.p_errorMessage);
	}

	private void OnThumbnailPictureDownloaded()
	{
		this.ParseResponseAndSaveFile(this.thumbnailRequest, Path.Combine(Application.persistentDataPath, THUMBNAIL_IOS_FILENAME));
	}

	private void OnBigPictureDownloaded()
	{
		this.ParseResponseAndSaveFile(this.bigPictureRequest, Path.Combine(Application.persistentDataPath, BIGPICTURE_FILENAME));
	}

	private void OnBackgroundDownloaded()
	{
		this.ParseResponseAndSaveFile(this.backgroundRequest, Path.Combine(Application.persistentDataPath, BACKGROUND_FILENAME));
	}

	/// <summary>
	/// Writes the response bytes to diskPath and replaces any file already there. A failure only
	/// logs a warning and leaves the file missing.
	/// </summary>
	private void ParseResponseAndSaveFile(HttpRequest requestObject, string diskPath)
	{
		bool isSuccess = requestObject.p_error == HttpRequest.RequestError.NONE;
		if (isSuccess)
		{
			File.WriteAllBytes(diskPath, requestObject.p_fileData);
			Debug.Log("NotificationAssets: downloaded and saved to : " + diskPath);
			return;
		}
		Debug.LogWarning("NotificationAssets: Cannot download notification image" + requestObject.p_errorMessage);
	}

	private const string JSON_URN = "notification.json";

	private const string BIGPICTURE_FILENAME = "big_picture.png";

	private const string BACKGROUND_FILENAME = "background_picture.png";

	private const string THUMBNAIL_IOS_FILENAME = "thumbnail_ios.png";

	[SerializeField]
	private string gameS3Prefix;

	private HttpRequest jsonRequest;

	private HttpRequest thumbnailRequest;

	private HttpRequest bigPictureRequest;

	private HttpRequest backgroundRequest;

	/// <summary>
	/// Set on each DownloadAssetsIfNeeded call, so OnJsonDownloaded records the folder the latest
	/// call asked for.
	/// </summary>
	private string folderName;
}
