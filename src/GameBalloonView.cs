/*
 * Holds a message number on a balloon object, readable and writable.
 */
using UnityEngine;

public class GameBalloonView : MonoBehaviour {

	private int _msgno;

	public int msgno {
		get{return _msgno;}
		set{_msgno = value;}
	}
}
