/*
 * Declares shared enums and delegate types: log tags, a two-value dispatch direction, a
 * parameter-count classification, a family of MsgCallback delegates taking zero to four arguments,
 * and GMsgID message identifiers.
 */
using Framework;

/// <summary>
/// ÒôÆµÀàÐÍ
/// </summary>
public enum LSLogTag
{
    /// <summary>
    /// Values are implicit, from Normal = 0 through Test = 15. Inserting or reordering members
    /// changes the numbers of every later member.
    /// </summary>
    Normal,
    SDK,
    ResUpdate,
    Net,
    ResLoad,
    GameData,
    Table,
    Protocol,
    Verify,
    Login,
    UI,
    Guide,
    Battle,
    SceneLoad,
    Messager,
    Test,
}

public enum MsgDispatchDir
{
    MDD_UP,
    MDD_DOWN,
}
public enum MsgParamCount
{
    /// <summary>
    /// Implicit values run from none = 0 through more = 3.
    /// </summary>
    none,
    one,
    two,
    more,
}
/// <summary>
/// These delegates are distinct types from Messenger's Callback family even where the signatures
/// match, so a MsgCallback cannot be passed where a Callback is expected.
/// </summary>
public delegate void MsgCallback();
public delegate void MsgCallback<T>(T arg1);
public delegate void MsgCallback<T, U>(T arg1, U arg2);
public delegate void MsgCallback<T, U, V>(T arg1, U arg2, V arg3);
public delegate void MsgCallback<T, U, V, X>(T arg1, U arg2, V arg3, X arg4);

/// <summary>
/// Every member has an explicit value. Members form two contiguous runs, 0x0 to 0x25 and 0x70000154
/// to 0x70000164.
/// </summary>
public enum GMsgID
{
    GMsg_SDKCALL = 0x0,
    GMsg_User_Init_Succeed = 0x1,
    GMsg_User_Init_Fail = 0x2,
    GMsg_User_Login_Succeed = 0x3,
    GMsg_User_Login_Cancel = 0x4,
    GMsg_User_Login_NetErr = 0x5,
    GMsg_User_Login_Fail = 0x6,
    GMsg_User_Logout_Succeed = 0x7,
    GMsg_User_Logout_Failed = 0x8,
    GMsg_User_PlatformEnter = 0x9,
    GMsg_User_PlatformBack = 0xa,
    GMsg_User_PlatFormPause = 0xb,
    GMsg_User_PlatFormExit = 0xc,
    GMsg_User_AntiAddictionQuery = 0xd,
    GMsg_User_RealNameRegister = 0xe,
    GMsg_User_AccountSwitchSuccess = 0xf,
    GMsg_User_AccountSwitchFail = 0x10,
    GMsg_User_BindInfo = 0x11,
    GMsg_Pay_Success = 0x12,
    GMsg_Pay_Fail = 0x13,
    GMsg_Pay_Cancel = 0x14,
    GMsg_Pay_NetErr = 0x15,
    GMsg_Pay_InfoIncomplete = 0x16,
    GMsg_Pay_Paying = 0x17,
    GMsg_Pay_PaySucNoGoods = 0x18,
    GMsg_Pay_GetRegion = 0x19,
    GMsg_Pay_Class_Succeed = 0x1a,
    GMsg_Pay_Class_Fail = 0x1b,
    GMsg_Pay_Class_Other = 0x1c,
    GMsg_Share_Success = 0x1d,
    GMsg_Share_Fail = 0x1e,
    GMsg_Share_Cancel = 0x1f,
    GMsg_Share_NetErr = 0x20,
    GMsg_Invite_Success = 0x21,
    GMsg_Invite_Fail = 0x22,
    GMsg_InternalPanelTouchEvent = 0x23,
    GMsg_OnPaySDKResultAndroid = 0x24,
    GMsg_OnPaySDKResultIOS = 0x25,
    GMsg_NetAnalysisSDK_OnAnalysis = 0x70000154,
    GMsg_Lan_Download_Start = 0x70000155,
    GMsg_Lan_Download_Pause = 0x70000156,
    GMsg_Lan_Download_Stop = 0x70000157,
    GMsg_Lan_Download_Resume = 0x70000158,
    GMsg_Lan_Download_Finish = 0x70000159,
    GMsg_Voice_OnJoinOK = 0x7000015A,
    GMsg_Voice_UploadDone = 0x7000015B,
    GMsg_Voice_SpeechToTextDone = 0x7000015C,
    GMsg_Voice_OnMicStateChange = 0x7000015D,
    GMsg_Voice_OnSpeakerStateChange = 0x7000015E,
    GMsg_Voice_OnStartRecord = 0x7000015F,
    GMsg_Voice_ResetBGM = 0x70000160,
    GMsg_Voice_MuteBGM = 0x70000161,
    GMsg_Voice_Error = 0x70000162,
    GMsg_Analytics_Init_Succeed = 0x70000163,
    /// <summary>
    /// A member appended after this one without a value would take 0x70000165, the previous value
    /// plus one.
    /// </summary>
    GMsg_Analytics_Init_Fail = 0x70000164

}
