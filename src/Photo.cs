/*
 * Links a photo scene to the EditMain component. On Start it finds the object named EditMain,
 * registers itself there and asks it to set up the photo view. Ok and Exit forward to PhotoOK and
 * PhotoCancel only when StaticObj.m_bEnablePhotoScene is set and the script was found.
 */
using UnityEngine;
using UnityEngine.UI;
using Lorvaren;


public class Photo : MonoBehaviour {

    private GameObject EditMainObject;
    private EditMain EditMainScript;

    void Init( )
    {
        EditMainObject = GameObject.Find( "EditMain" );
        if ( EditMainObject )
        {
            // If the component is absent, the as-cast leaves EditMainScript null, and Ok and Exit
            // then do nothing.
            EditMainScript = EditMainObject.GetComponent( "EditMain" ) as EditMain;
            if ( EditMainScript )
            {
                EditMainScript.SetPhotoScript( this );
                EditMainScript.InitPhoto( );
            }
        }
    }

    public void Ok()
    {
        if (!StaticObj.m_bEnablePhotoScene)
        {
            return;
        }

        if ( EditMainScript )
        {
            EditMainScript.PhotoOK( );
        }
    }

    public void Exit()
    {
        if (!StaticObj.m_bEnablePhotoScene)
        {
            return;
        }

        if ( EditMainScript )
        {
            EditMainScript.PhotoCancel( );
        }
    }

    void Start( ) {
        this.Init( );
    }

}
