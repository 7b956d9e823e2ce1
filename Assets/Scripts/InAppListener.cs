/*
 * Base component with an empty virtual hook that subclasses override to receive transaction
 * messages.
 */
using UnityEngine;
[System.Serializable]
public class InAppListener : MonoBehaviour {
public virtual void didRecieveTransaction (string msg)  {
}
}
