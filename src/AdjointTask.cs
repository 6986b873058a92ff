/*
 * Drives the enumerator returned by Task.Recursion(other) to its end, calling onEnumerate after
 * each step it advances and yielding null once per step.
 */
using UnityEngine;
using System.Collections;

public class AdjointTask : Task
{
    private readonly System.Collections.IEnumerator other;
    private System.Action onEnumerate;
    
    public AdjointTask( IEnumerator other, System.Action onEnumerate )
    {
        Utils.AssertNotNull( other, onEnumerate );
        this.other = other;
        this.onEnumerate = onEnumerate;
    }

    public override IEnumerator Exec()
    {
        IEnumerator exec = Task.Recursion( other );
        while( exec.MoveNext() )
        {
            if( this.onEnumerate != null )
            {
                try
                {
                    this.onEnumerate();
                }
                catch( System.Exception e )
                {
                    UnityEngine.Debug.LogException( e );
                    // After its first exception the callback is logged and dropped, so later steps
                    // run without it.
                    this.onEnumerate = null;
                }
            }
            yield return null;
        }
    }
}
