/*
 * Holds program-wide static switches that any code can read or set without an instance; the
 * constructor sets nothing. The flags from startDone through showDebugGUI start false, while
 * charboost, analytic, componentController and the gizmo flags start true.
 */
using UnityEngine;

namespace DraneLin
{	
	public class DebugCore
	{
		//######################################################################################
        public static bool startDone = false;
        public static bool server = false;
        public static bool facebook = false;
        public static bool purchaseSuccess = false;
        public static bool gameInit = false;
        public static bool IG_FX = false;
		public static bool showDebugGUI = false;
		
		public static bool charboost = true;
		public static bool analytic = true;
        public static bool componentController = true;
		
		public static bool gizmoCheckpoint = true;
		public static bool gizmoPlatorm = true;
		public static bool gizmoSwitch = true;
		public static bool gizmoDeadZone = true;

		//######################################################################################
		public DebugCore(){}
	}
}
