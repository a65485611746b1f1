/*
 * Ties a Flurry analytics session to the app's pause state: resuming starts a session and a timed
 * "StartSession" event, and pausing ends both.
 */
using UnityEngine;

public class FlurryController : MonoBehaviour
{
	NerdFlurry mNerdFlurry;
	string
    	FLURRY_API_KEY = "YOUR_FLURRY_API_KEY";

	private void StartSession()
	{
		mNerdFlurry.StartSession( FLURRY_API_KEY );
		mNerdFlurry.LogEvent("StartSession", true);
		Debug.Log("Start session");
	}
	
	private void EndSession()
	{
		mNerdFlurry.EndSession();
		mNerdFlurry.EndTimedEvent("StartSession");
		Debug.Log("End session");
	}
	
	private void OnApplicationPause( bool value )
	{
		if( value )
			this.Instance().EndSession();
		else
			this.Instance().StartSession();
	}
	
	/// <summary>
	/// Creates the NerdFlurry wrapper the first time it is needed, so the session calls never run
	/// on a null reference.
	/// </summary>
	private FlurryController Instance()
    {
		if( mNerdFlurry == null )
		    mNerdFlurry = new NerdFlurry();
        
		return this;
   	}
}
