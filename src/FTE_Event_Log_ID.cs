/// <summary>
/// Tutorial progress log ids sent to the log server; they only move forward (ids 1 and 2 are the
/// loading logs sent before the tutorial).
/// </summary>
public enum FTE_Event_Log_ID
{
    Choose_Camp = 3,
    NPC_Show_Kind_Daimon,
    City_Battle_Show,
    FTE_Build_Farm,
    FTE_Recv_Build_Farm_Quest,
    FTE_Build_Camp,
    FTE_Recv_Buid_Camp_Quest,
    FTE_Train,
    FTE_Recv_Train_Quest,
    FTE_Lucky_Draw,
    FTE_Squad_Drop_General,
    FTE_Click_Map_Button,
    FTE_PVE,
    FTE_Back_To_City,
    FTE_Evnt_End,
}
