/*
 * Animates one collected coin. It starts at xy with a random orientation, spins its model
 * endlessly after rotateDelay, and runs a chain that scales up, optionally scales back down, then
 * moves to Target. When the chain completes, the spin stops, the object is hidden and hdlComplete
 * is invoked. Destroying the object removes both tweens.
 */
using UnityEngine;

public class ResourceCollectionAnimItem : MonoBehaviour
{
    public Transform Target;
    public Transform Model;
    public MeshRenderer Render;

    public bool withDrop = true;

    public GoEaseType upEaseType;
    public GoEaseType dropEaseType;
    public GoEaseType collectType;

    public float upDuration = 0.6f;
    public float dropScale = 1f;
    public float maxScale = 3f;

    public float collectSpeed = 1f;

    [HideInInspector]
    public Vector2 xy;

    GoTween mRotate0;
    GoTweenChain mMove;
    

    public float rotateDelay = 1f;

    public System.Action hdlComplete;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Play()
    {
        float randomR= UnityEngine.Random.Range(0f,360f);
        float randomP=UnityEngine.Random.Range(0f,360f);
        float randomY=UnityEngine.Random.Range(0f,360f);

        transform.localPosition= new Vector3(xy.x,xy.y,0);
        transform.localEulerAngles= new Vector3(randomR,randomP,randomY);

        GoTweenConfig rotateConfig = new GoTweenConfig();
        rotateConfig.addTweenProperty(new RotationAngleAxisTweenProterty(Vector3.left, 0, 360));
        rotateConfig.setIterations(-1);
        rotateConfig.setDelay(rotateDelay);
        // The spin tween on Model makes one turn per second about the left axis and repeats until
        // it is removed.
        mRotate0 = new GoTween(Model, 1, rotateConfig);
        Go.addTween(mRotate0);

        mMove = new GoTweenChain();

        GoTweenConfig up = new GoTweenConfig();
        up.scale(maxScale);
        up.setEaseType(upEaseType);
        // The drop tween reuses upDuration, so with the defaults the chain scales for 1.2 seconds
        // before it moves.
        var upTween = new GoTween(transform, upDuration, up);
        mMove.append(upTween);

        if (withDrop) {
            GoTweenConfig drop = new GoTweenConfig();
            drop.scale(dropScale);
            drop.setEaseType(dropEaseType);
            var dropTween = new GoTween(transform, upDuration, drop);
            mMove.append(dropTween);
        }

        GoTweenConfig collect = new GoTweenConfig();
        collect.localPosition(Target.localPosition);
        collect.setEaseType(collectType);
        // Move duration is distance over speed: a target 3 units away with collectSpeed 1 takes 3
        // seconds.
        var collectTween = new GoTween(transform, (Target.localPosition - transform.localPosition).magnitude / collectSpeed, collect);
        mMove.append(collectTween);

        mMove.play();
        // hdlComplete is read only when the chain finishes, so a handler assigned just after Play
        // still takes effect.
        mMove.setOnCompleteHandler(obj =>
            {
                RemoveRotateTween();
                gameObject.SetActive(false);
                if (hdlComplete != null) {
                    hdlComplete();
                }
            });
    }

    void RemoveRotateTween() {
        if (mRotate0 != null) {
            Go.removeTween(mRotate0);
            mRotate0 = null;
        }
    }

    void RemoveMoveTween() {
        if (mMove != null) {
            Go.removeTween(mMove);
            mMove = null;
        }
    }

    /// <summary>
    /// Removing both tweens on destroy stops them from driving a destroyed transform.
    /// </summary>
    void OnDestroy()
    {
        RemoveRotateTween();
        RemoveMoveTween();
    }
}
