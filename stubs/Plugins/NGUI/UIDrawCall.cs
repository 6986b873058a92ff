// Stand-in for NGUI's UIDrawCall: only its clipping enum, as panels use it; there are no draw calls.
public class UIDrawCall
{
	public enum Clipping { None, SoftClip }
}
