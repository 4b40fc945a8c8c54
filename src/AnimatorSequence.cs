using System;
using UnityEngine;

/// <summary>
/// One step of an animator sequence, queried for its finished and handled state.
/// </summary>
public interface AnimatorSequence
{
	/**
     * Determines if this animation can run in parallel with others
     */
	bool IsSequential {get;set;}
	
	/**
     * This animation has an update callback
     */
	bool HasUpdate {get;}
	
	/**
     * Method that signals when the action is finished.
     */
	bool IsFinished {get;}
	
	/**
     * Signals whether the sequence action was handled.
     */
	bool WasHandled {get;}
	
	int DependsOn {get;set;}
	
	/**
     * Method that contains the action to be executed in the sequence
     */
	void Action();
	
	/**
     * Method that marks the end of the current frame in a sequence
     */
	void FinishedSequence();
	
	/**
     * Method that executes a update action.
     */
	void Update();
}
