/*
 * Constant build, version, version code and branch labels.
 */
using UnityEngine;

public class ThroneBuild
{
	public const string BUILD = "1.0";
    public const string GAME_VERSION = "1.0.2";
    public const int VERSION_CODE = 1;
    public const string BRANCH = "master";
}
