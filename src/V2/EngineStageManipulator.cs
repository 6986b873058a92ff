
/*
 * Flags that let outside code force or hold the approach and cheer stages.
 */
namespace V2 {
/**
* 战斗生命周期调整器
*/
public class EngineStageManipulator {
	public bool manipulateApproaching = false;	// true: 状态机果断切换到下一个状态或者保持当前状态
	public bool keepApproaching = false;
	public bool manipulateCheering = false;	// 同上
	public bool keepCheering = false;
}
}
