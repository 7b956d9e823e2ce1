using UnityEngine;

public class test : MonoBehaviour {

	void Start () {
        int idpartida = 9327;
        GameLogicWeb game = new GameLogicWeb(idpartida, 0);
        WebSystem.UID = "YOUR_UID_HERE";
        // Called only after WebSystem.UID is assigned, so loading starts with it set.
        game.loadTablero();
        // Debug.Log writes the object's ToString result to the Unity console.
        Debug.Log(game);
	}
	
	void Update () 
    {
	}
}
