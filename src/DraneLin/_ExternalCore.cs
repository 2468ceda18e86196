/*
 * Connects Unity startup to ad setup. The component's Start hands off to a static entry point,
 * which logs, starts ExternalAds and logs again, so code without this component can run the same
 * startup.
 */
using UnityEngine;

namespace DraneLin
{
    public class _ExternalCore : MonoBehaviour
    {
	    //###################################################################################
	    private void Start()
        {
            _Start();
        }

        //#################################################################################
        public static void _Start()
        {
			Debug.Log ("######### _ExternalCore.Start ##########");

            #region ads
            ExternalAds.Start();
            #endregion ads

			Debug.Log ("############ _ExternalCore.Start() >>> END");
        }
    }
}
