using System;

namespace CyroTec.Data.DataStore;

public class GetNextItemsAndSetState<T> : GetNextItems<T>
{
    StorageState state;
    StorageState nextState;
    DateTime nextStateTime;
    public GetNextItemsAndSetState( StorageState state, StorageState nextState, DateTime nextStateTime, long afterItem, bool byAddDate = true, int maxNumber = -1) : base(afterItem, byAddDate, maxNumber)
    {
        this.state = state;
        this.nextState = nextState;
        this.nextStateTime = nextStateTime;
    }

    /// <summary>
    /// Fetches as the base does, then sets the current state, next state and next-state time on
    /// each fetched key only; keys whose fetch returned null are left unchanged.
    /// </summary>
    public override void Apply( DataStore<T> store )
    {
        base.Apply( store );
        foreach(string key in this.Keys)
        {
            store.SetCurrentAndFutureStorageStateInternal( key, this.state, this.nextState, this.nextStateTime, false );
        }
    }
}
