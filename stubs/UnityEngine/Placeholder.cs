// Stand-in for the Unity engine (see README): this file only keeps the project non-empty.
namespace UnityEngine { }
