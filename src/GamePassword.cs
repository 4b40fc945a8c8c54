/*
 * Shows a text field whose button loads the main menu scene only when the typed text equals a
 * fixed word.
 */
using UnityEngine;

public class GamePassword : MonoBehaviour {

	string editar = "Supercalifragilisticexialadocious";
	
	void OnGUI(){
		GUI.Label(new Rect(10,10,100,200),"What's the magic word: ");
		editar = GUI.TextField(new Rect(10, 90, 200, 25), editar, 40);
		if (GUI.Button(new Rect(10,150,200,30),"Try magic word") && editar == "tester1")
		{
			Application.LoadLevel("main_menu");
		}
	}
}
