/// <summary>
/// Guide steps reported to the device; the member name is sent as text.
/// </summary>
public enum GuideType_{
	GUIDE_TYPE_AfterSelectActor,
	GUIDE_TYPE_Woshifumo,
	GUIDE_TYPE_SetMovePath,
	GUIDE_TYPE_SetMovePathOk,
	GUIDE_TYPE_Action
}
