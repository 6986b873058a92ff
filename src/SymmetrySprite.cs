/// <summary>
/// A sprite whose art is one half of a symmetric image; NGUI draws the other half mirrored. It is
/// used like any UISprite (colour, active state).
/// </summary>
public class SymmetrySprite : UISprite
{
}
