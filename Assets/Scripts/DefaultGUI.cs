/*
 * Shares Facebook friend data through static fields, so it outlives any single instance.
 * loadFacebookFriends starts one async fetch. checkFriendsLoaded copies the list a single time,
 * once mobileIntegration stops reporting loading. Each LoadPersonPhotos run then fetches one
 * friend's photo, from the cache or the web.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class DefaultGUI : MonoBehaviour {
 [System.NonSerialized] public static int current_person;
 [System.NonSerialized] public static Texture[] persons;
 [System.NonSerialized] public static string[,] fbfriends;
 [System.NonSerialized] public static bool fbfriendsloaded;
 [System.NonSerialized] public static bool fbfriendsloading;
 [System.NonSerialized] public static bool loading_image;
 protected int[] fbinvited;
 
 public virtual void loadFacebookFriends() {
  loadFacebookFriendsRun();
 }

 public virtual void loadFacebookFriendsRun() {
  if (fbfriendsloaded || fbfriendsloading) return;
  fbfriendsloading = true;
  mobileIntegration.getFriendsAsync();
 }
 
 public virtual void checkFriendsLoaded() {
  if (!fbfriendsloaded && !mobileIntegration.isFriendsLoading()) {
   fbfriends = mobileIntegration.loadFriends(); 
   // Length counts every cell of the 2D array, so dividing by 3 gives the row count for three
   // columns. Column 0 keys the photo cache and column 1 is the photo URL.
   persons = new Texture[fbfriends.Length/3];
   current_person = 0;
   fbfriendsloading = false;
   fbfriendsloaded = true;
   fbinvited = new int[fbfriends.Length/3];
   for (int i = 0; i < fbinvited.Length; i++) {
    fbinvited[i] = 0;
   }
  }
 }
 
 public virtual IEnumerator LoadPersonPhotos() {
  if (!loading_image && fbfriendsloaded && (current_person < persons.Length)) {
   loading_image = true;
   byte[] arr = mobileIntegration.loadTextureCache(fbfriends[current_person, 0]);
   if (arr == null) {
    WWW www = new WWW(fbfriends[current_person, 1] + "?width=180&height=180");
    while (!www.isDone) {
     yield return www;
    }
    // On a download error current_person is not advanced, so the next run retries the same friend.
    if (www.error == null) {
     persons[current_person] = www.texture;
     mobileIntegration.saveTextureCache(fbfriends[current_person, 0], www.bytes);
     current_person++;
    }
   } else {
    Texture2D tx = new Texture2D(4,4);
    tx.LoadImage(arr);
    persons[current_person] = tx;
    current_person++;
   }
   
   loading_image = false;
  }
 }
}
