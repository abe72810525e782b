/*
 * Routes integer message ids with zero to four typed arguments through a tree of pipe nodes. A
 * node first tries its own handler, which is a delegate stored for the id or else a public method
 * registered by name and called through reflection. If that does not claim the message, an upward
 * message may be turned back down to the node's other children. After that the node forwards the
 * message down to its children in order, or up to its parent. Every level returns true as soon as
 * any node handles the message, which ends the search. A per-instance flag, reset to true after
 * each local attempt, lets a handler report a message as not handled so that it keeps travelling,
 * and PlugInMsgPipe and PullOutMsgPipe keep the parent links and child lists in step.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Marker with no members, allowed on fields and properties; each of the six pipe fields below
/// carries it.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class IgnoreSnapshotAttribute : Attribute
{
}

public class IMsgPipe
{
    // 快照时候忽律的字典
    [IgnoreSnapshot]
    private Dictionary<int, System.Reflection.MethodInfo> m_dictMsgFunc = null;

    /// <summary>
    /// Result a handler reports. It starts true, meaning handled and stop, and a handler may set it
    /// to false during its call. ExecuteMsg puts it back to true after every local attempt, so a
    /// false never carries over into the next message.
    /// </summary>
    [IgnoreSnapshot]
    private bool m_bDoEventReturn = true;

    /// <summary>
    /// When true, a message that reaches this node from below with direction MDD_UP is first
    /// offered to this node's other children before it goes on to the parent.
    /// </summary>
    [IgnoreSnapshot]
    private bool m_bSwitchMsgUp2Down = false;

    /// <summary>
    /// Children in insertion order, which is the order a down dispatch tries them. Null until the
    /// first PlugInMsgPipe.
    /// </summary>
    [IgnoreSnapshot]
    protected List<IMsgPipe> m_listChilePipe = null;
    /// <summary>
    /// Parent link, kept in step with the parent's child list by PlugInMsgPipe and PullOutMsgPipe.
    /// It is null for a root, where upward dispatch ends and returns false.
    /// </summary>
    [IgnoreSnapshot]
    protected IMsgPipe m_pParentPipe;

    /// <summary>
    /// Delegate handlers keyed by message id. There is one per id whatever its arity, so a later
    /// RegisterMsg for the same id replaces the earlier one, even one of a different argument
    /// count. Created lazily.
    /// </summary>
    [IgnoreSnapshot]
    private Dictionary<int, Delegate> m_dictMsgCall = null;
    #region 无参

    /// <summary>
    /// A null callback is ignored and leaves any existing handler for the id in place.
    /// </summary>
    public void RegisterMsg(int nMsgID, MsgCallback callback)
    {
        if (null != callback)
            AddMsg(nMsgID, callback);
    }


    /// <summary>
    /// Three steps run in a fixed order and stop at the first success: the local handler, then the
    /// up-to-down turn, then onward dispatch in the given direction. fromWhere is the child an
    /// upward message came from. Example: with Root above A, and A above B and C, a ThrowMsg_Up on
    /// B reaches A.ProcessMsg(id, MDD_UP, B). If A's handler does not claim it and A has the switch
    /// on, C gets it, and if C also fails it continues to Root.
    /// </summary>
    public virtual bool ProcessMsg(int msgId, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, IMsgPipe fromWhere = null, int depth = 0)
    {
        bool bFlag = false;
        bFlag = ExecuteMsg(msgId);

        if (!bFlag)
            bFlag = SwitchMsgUp2Down(msgId, ref direction, fromWhere);

        // A message reported handled below or above is passed back to the caller.
        if (!bFlag)
            bFlag = DispatchMsg(msgId, direction, depth);

        return bFlag;
    }
    protected bool ExecuteMsg(int msg)
    {
        bool bFlag = FindAndExecute(msg);
      
        // Resetting here, after the handler ran and its result was read, gives each later handler
        // a fresh true. Because the flag belongs to the instance, a handler that sets false and
        // then sends a message this same node executes will see its false reset.
        SetDoEventReturnFlag(true);
        return bFlag;
    }

    /// <summary>
    /// Acts only on upward messages and only when the switch is on. The sender is passed as the
    /// excluded child, so the message does not go back down where it came from. direction is taken
    /// by ref but left unchanged, so if no other child handles the message, ProcessMsg still
    /// continues upward.
    /// </summary>
    protected bool SwitchMsgUp2Down(int msgId, ref MsgDispatchDir direction, IMsgPipe fromWhere)
    {
        if (MsgDispatchDir.MDD_UP != direction)
            return false;
        if (!m_bSwitchMsgUp2Down)
            return false;

        return DispatchMsg_Down(msgId, MsgDispatchDir.MDD_DOWN, fromWhere, 0);
    }

    /// <summary>
    /// Tries each child with MDD_DOWN and this node as fromWhere, skipping except, and stops at the
    /// first child that reports handled. A child's own subtree is searched through its ProcessMsg
    /// before the next sibling is tried, so the search is depth first. No children, or any other
    /// direction, yields false.
    /// </summary>
    protected virtual bool DispatchMsg_Down(int msgId, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, IMsgPipe except = null, int depth = 0)
    {
        bool bFlag = false;

        if (null == m_listChilePipe)
            return bFlag;

        if (direction != MsgDispatchDir.MDD_DOWN)
            return bFlag;

        // Each level down adds one: children of the starting node see 1 and grandchildren see 2.
        depth++;

        for (int i = 0; i < m_listChilePipe.Count; i++)
        {
            if (m_listChilePipe[i] == except)
                continue;

            bFlag = m_listChilePipe[i].ProcessMsg(msgId, direction, this, depth);

            if (bFlag)
            {
                break;
            }
        }

        return bFlag;
    }
    
    /// <summary>
    /// Returns the up or down dispatch's result. Directions other than MDD_UP and MDD_DOWN are
    /// dropped.
    /// </summary>
    protected bool DispatchMsg(int msgId, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, int depth = 0)
    {
        bool bFlag = false;

        if (direction == MsgDispatchDir.MDD_UP)
            bFlag = DispatchMsg_Up(msgId, direction);
        else if (direction == MsgDispatchDir.MDD_DOWN)
            bFlag = DispatchMsg_Down(msgId, direction, null, depth);

        else
        {
            // 忽略横向消息
        }

        // 横向分发目前用不到不成熟不处理

        return bFlag;
    }
    /// <summary>
    /// Hands the message to the parent with this node as fromWhere, so a parent that switches it
    /// down skips this node. depth restarts at 0 going up. A root returns false.
    /// </summary>
    protected virtual bool DispatchMsg_Up(int msgId, MsgDispatchDir direction = MsgDispatchDir.MDD_UP)
    {
        bool bFlag = false;

        if (MsgDispatchDir.MDD_UP != direction)
            return bFlag;

        if (null != m_pParentPipe)
        {
            bFlag = m_pParentPipe.ProcessMsg(msgId, direction, this, 0);
        }

        return bFlag;
    }
    /// <summary>
    /// Starts at the parent, not at this node. Its own handler is not run. Returns true when a node
    /// above handles the message.
    /// </summary>
    protected bool ThrowMsg_Up(int msgId)
    {
        return DispatchMsg(msgId, MsgDispatchDir.MDD_UP, 0);
    }
    /// <summary>
    /// Like ThrowMsg_Up, this starts at the neighbours, here the children in order, and does not
    /// run this node's own handler.
    /// </summary>
    protected bool ThrowMsg_Down(int msgId)
    {
        return DispatchMsg(msgId, MsgDispatchDir.MDD_DOWN, 0);
    }

    /// <summary>
    /// With no delegate for the id, the method registered by name for it runs instead. Returns false
    /// when neither is registered, or when the stored delegate has a different signature. The last
    /// case is also logged as an error.
    /// </summary>
    protected bool FindAndExecute(int msgId)
    {
        // The delegate table wins. The name-registered method runs only when no delegate entry
        // exists for the id, and a delegate of the wrong type does not fall back to it.
        if (null == m_dictMsgCall || !m_dictMsgCall.ContainsKey(msgId))
            return ExecuteMsgFunc(msgId);

        bool rlt = false;

        Delegate d;
        if (m_dictMsgCall.TryGetValue(msgId, out d))
        {
             // Succeeds only when the stored delegate is a MsgCallback. A handler registered with
             // arguments under the same id lands in the error branch instead.
             MsgCallback callback = d as MsgCallback;
            if (callback != null)
            {
                callback();

                // The handler may have set the flag to false during the call. That value becomes
                // the result and lets the message travel on.
                return GetDoEventReturnFlag();
            }
            else
            {
                LSLog.LogErrorFormat("msgId:{0} callback convert failed", msgId);
            }
        }

        return rlt;
    }

    #endregion

    #region 一个参数


    /// <summary>
    /// The delegate type, fixed here by T, must match the type arguments that the sender's
    /// ProcessMsg or ThrowMsg call resolves to, or the lookup fails at dispatch time. Example:
    /// registering MsgCallback&lt;int&gt; and then sending a long value logs the conversion error
    /// and returns false.
    /// </summary>
    public void RegisterMsg<T>(int nMsgID, MsgCallback<T> callback)
    {
        if (null != callback)
            AddMsg(nMsgID, callback);
    }

    /// <summary>
    /// Same three steps as the zero-argument ProcessMsg, with arg carried unchanged through every
    /// hop.
    /// </summary>
    public virtual bool ProcessMsg<T>(int msgId, T arg, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, IMsgPipe fromWhere = null, int depth = 0)
    {
        bool bFlag = false;
        bFlag = ExecuteMsg(msgId, arg);


        if (!bFlag)
            bFlag = SwitchMsgUp2Down(msgId, arg, ref direction, fromWhere);
        if (!bFlag)
            bFlag = DispatchMsg(msgId, arg, direction, depth);
        return bFlag;
    }
    /// <summary>
    /// As in the zero-argument case, the flag is reset only after FindAndExecute has read it.
    /// </summary>
    protected bool ExecuteMsg<T>(int msg, T arg)
    {
        bool bFlag = FindAndExecute(msg, arg);
        SetDoEventReturnFlag(true);
        return bFlag;
    }


    /// <summary>
    /// Same rules as the zero-argument switch; arg is passed on unchanged to the down dispatch.
    /// </summary>
    protected bool SwitchMsgUp2Down<T>(int msgId, T arg, ref MsgDispatchDir direction, IMsgPipe fromWhere)
    {
        if (MsgDispatchDir.MDD_UP != direction)
            return false;
        if (!m_bSwitchMsgUp2Down)
            return false;

        return DispatchMsg_Down(msgId, arg, MsgDispatchDir.MDD_DOWN, fromWhere, 0);
    }

    /// <summary>
    /// Same order and stop rule as the zero-argument version. The same arg goes to every child
    /// tried, so when it is a reference type, changes a handler makes to that object are seen by
    /// the siblings tried after it.
    /// </summary>
    protected virtual bool DispatchMsg_Down<T>(int msgId, T arg, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, IMsgPipe except = null, int depth = 0)
    {
        bool bFlag = false;

        if (null == m_listChilePipe)
            return bFlag;

        if (direction != MsgDispatchDir.MDD_DOWN)
            return bFlag;

        depth++;

        for (int i = 0; i < m_listChilePipe.Count; i++)
        {
            if (m_listChilePipe[i] == except)
                continue;

            bFlag = m_listChilePipe[i].ProcessMsg(msgId, arg, direction, this, depth);

            if (bFlag)
            {
                break;
            }
        }

        return bFlag;
    }
    /// <summary>
    /// Returns the up or down dispatch's result.
    /// </summary>
    protected bool DispatchMsg<T>(int msgId, T arg, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, int depth = 0)
    {
        bool bFlag = false;

        if (direction == MsgDispatchDir.MDD_UP)
            bFlag = DispatchMsg_Up(msgId, arg, direction);
        else if (direction == MsgDispatchDir.MDD_DOWN)
            bFlag = DispatchMsg_Down(msgId, arg, direction, null, depth);

        else
        {
            // 忽略横向消息
        }

        // 横向分发目前用不到不成熟不处理

        return bFlag;
    }
    /// <summary>
    /// Hands the message to the parent with this node as fromWhere; depth restarts at 0 going up.
    /// </summary>
    protected virtual bool DispatchMsg_Up<T>(int msgId, T arg, MsgDispatchDir direction = MsgDispatchDir.MDD_UP)
    {
        bool bFlag = false;

        if (MsgDispatchDir.MDD_UP != direction)
            return bFlag;

        if (null != m_pParentPipe)
        {
            bFlag = m_pParentPipe.ProcessMsg(msgId, arg, direction, this, 0);
        }
        else
        {
        }


        return bFlag;
    }
    protected bool ThrowMsg_Up<T>(int msgId, T arg)
    {
        return DispatchMsg(msgId, arg, MsgDispatchDir.MDD_UP, 0);
    }
    protected bool ThrowMsg_Down<T>(int msgId, T arg)
    {
        return DispatchMsg(msgId, arg, MsgDispatchDir.MDD_DOWN, 0);
    }

    /// <summary>
    /// Looks up by id alone. The id's delegate is cast to MsgCallback&lt;T&gt;, and the reflective
    /// fallback receives arg packed into an object array.
    /// </summary>
    protected bool FindAndExecute<T>(int msgId, T arg)
    {
        if (null == m_dictMsgCall || !m_dictMsgCall.ContainsKey(msgId))
            return ExecuteMsgFunc(msgId, arg);

        bool rlt = false;

        Delegate d;
        if (m_dictMsgCall.TryGetValue(msgId, out d))
        {
            MsgCallback<T> callback = d as MsgCallback<T>;
            if (callback != null)
            {
                callback(arg);

                return GetDoEventReturnFlag();
            }
            else
            {
                LSLog.LogErrorFormat("msgId:{0} callback<T> convert failed", msgId);
            }
        }

        return rlt;
    }

    #endregion

    #region 两个参数

    /// <summary>
    /// Replaces any delegate of any arity already stored for the id.
    /// </summary>
    public void RegisterMsg<T, U>(int nMsgID, MsgCallback<T, U> callback)
    {
        if (null != callback)
            AddMsg(nMsgID, callback);
    }

    /// <summary>
    /// Same three steps as the other ProcessMsg overloads, for two arguments.
    /// </summary>
    public virtual bool ProcessMsg<T, U>(int msgId, T arg1, U arg2, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, IMsgPipe fromWhere = null, int depth = 0)
    {
        bool bFlag = false;
        bFlag = ExecuteMsg(msgId, arg1, arg2);

        if (!bFlag)
            bFlag = SwitchMsgUp2Down(msgId, arg1, arg2, ref direction, fromWhere);
        if (!bFlag)
            bFlag = DispatchMsg(msgId, arg1, arg2, direction, depth);

        return bFlag;
    }
    protected bool ExecuteMsg<T, U>(int msg, T arg1, U arg2)
    {
        bool bFlag = FindAndExecute(msg, arg1, arg2);
        SetDoEventReturnFlag(true);
        return bFlag;
    }

    protected bool SwitchMsgUp2Down<T, U>(int msgId, T arg1, U arg2, ref MsgDispatchDir direction, IMsgPipe fromWhere)
    {
        if (MsgDispatchDir.MDD_UP != direction)
            return false;
        if (!m_bSwitchMsgUp2Down)
            return false;

        return DispatchMsg_Down(msgId, arg1, arg2, MsgDispatchDir.MDD_DOWN, fromWhere, 0);
    }

    /// <summary>
    /// Same order, exclusion and stop rule as the other down dispatches.
    /// </summary>
    protected virtual bool DispatchMsg_Down<T, U>(int msgId, T arg1, U arg2, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, IMsgPipe except = null, int depth = 0)
    {
        bool bFlag = false;

        if (null == m_listChilePipe)
            return bFlag;

        if (direction != MsgDispatchDir.MDD_DOWN)
            return bFlag;

        depth++;

        for (int i = 0; i < m_listChilePipe.Count; i++)
        {
            if (m_listChilePipe[i] == except)
                continue;

            bFlag = m_listChilePipe[i].ProcessMsg(msgId, arg1, arg2, direction, this, depth);

            if (bFlag)
            {
                break;
            }
        }

        return bFlag;
    }

    /// <summary>
    /// Returns the up or down dispatch's result.
    /// </summary>
    protected bool DispatchMsg<T, U>(int msgId, T arg1, U arg2, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, int depth = 0)
    {
        bool bFlag = false;

        if (direction == MsgDispatchDir.MDD_UP)
            bFlag = DispatchMsg_Up(msgId, arg1, arg2, direction);
        else if (direction == MsgDispatchDir.MDD_DOWN)
            bFlag = DispatchMsg_Down(msgId, arg1, arg2, direction, null, depth);

        else
        {
            // 忽略横向消息
        }

        // 横向分发目前用不到不成熟不处理

        return bFlag;
    }
    /// <summary>
    /// Hands the message to the parent with this node as fromWhere; depth restarts at 0.
    /// </summary>
    protected virtual bool DispatchMsg_Up<T, U>(int msgId,  T arg1, U arg2, MsgDispatchDir direction = MsgDispatchDir.MDD_UP)
    {
        bool bFlag = false;

        if (MsgDispatchDir.MDD_UP != direction)
            return bFlag;

        if (null != m_pParentPipe)
        {
            bFlag = m_pParentPipe.ProcessMsg(msgId, arg1, arg2, direction, this, 0);
        }
        else
        {
        }

        return bFlag;
    }
    protected bool ThrowMsg_Up<T, U>(int msgId, T arg1, U arg2)
    {
        return DispatchMsg(msgId, arg1, arg2, MsgDispatchDir.MDD_UP, 0);
    }
    protected bool ThrowMsg_Down<T, U>(int msgId, T arg1, U arg2)
    {
        return DispatchMsg(msgId, arg1, arg2, MsgDispatchDir.MDD_DOWN, 0);
    }
      
    /// <summary>
    /// Same lookup order as the other overloads. When the fallback runs, the two arguments become
    /// the method's first and second parameters.
    /// </summary>
    protected bool FindAndExecute<T, U>(int msgId, T arg1,U arg2)
    {
        if (null == m_dictMsgCall || !m_dictMsgCall.ContainsKey(msgId))
            return ExecuteMsgFunc(msgId, arg1, arg2);

        bool rlt = false;

        Delegate d;
        if (m_dictMsgCall.TryGetValue(msgId, out d))
        {
            MsgCallback<T, U> callback = d as MsgCallback<T, U>;
            if (callback != null)
            {
                callback(arg1, arg2);

                return GetDoEventReturnFlag();
            }
            else
            {
                LSLog.LogErrorFormat("msgId:{0} callback<T, U> convert failed", msgId);
            }
        }

        return rlt;
    }

    #endregion

    #region 三个参数

    /// <summary>
    /// Replaces any delegate of any arity already stored for the id.
    /// </summary>
    public void RegisterMsg<T, U, V>(int nMsgID, MsgCallback<T, U, V> callback)
    {
        if (null != callback)
            AddMsg(nMsgID, callback);
    }

    /// <summary>
    /// Same three steps as the other ProcessMsg overloads, for three arguments.
    /// </summary>
    public virtual bool ProcessMsg<T, U, V>(int msgId, T arg1, U arg2, V arg3, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, IMsgPipe fromWhere = null, int depth = 0)
    {
        bool bFlag = false;
        bFlag = ExecuteMsg(msgId, arg1, arg2, arg3);

        if (!bFlag)
            bFlag = SwitchMsgUp2Down(msgId, arg1, arg2, arg3, ref direction, fromWhere);
        if (!bFlag)
            bFlag = DispatchMsg(msgId, arg1, arg2, arg3, direction, depth);

        return bFlag;
    }
    protected bool ExecuteMsg<T, U, V>(int msg, T arg1, U arg2, V arg3)
    {
        bool bFlag = FindAndExecute(msg, arg1, arg2, arg3);
        SetDoEventReturnFlag(true);
        return bFlag;
    }

    protected bool SwitchMsgUp2Down<T, U, V>(int msgId, T arg1, U arg2, V arg3, ref MsgDispatchDir direction, IMsgPipe fromWhere)
    {
        if (MsgDispatchDir.MDD_UP != direction)
            return false;
        if (!m_bSwitchMsgUp2Down)
            return false;

        return DispatchMsg_Down(msgId, arg1, arg2, arg3, MsgDispatchDir.MDD_DOWN, fromWhere, 0);
    }

    /// <summary>
    /// Same order, exclusion and stop rule as the other down dispatches.
    /// </summary>
    protected virtual bool DispatchMsg_Down<T, U, V>(int msgId, T arg1, U arg2, V arg3, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, IMsgPipe except = null, int depth = 0)
    {
        bool bFlag = false;

        if (null == m_listChilePipe)
            return bFlag;

        if (direction != MsgDispatchDir.MDD_DOWN)
            return bFlag;

        depth++;

        for (int i = 0; i < m_listChilePipe.Count; i++)
        {
            if (m_listChilePipe[i] == except)
                continue;

            bFlag = m_listChilePipe[i].ProcessMsg(msgId, arg1, arg2, arg3, direction, this, depth);

            if (bFlag)
            {
                break;
            }
        }

        return bFlag;
    }

    /// <summary>
    /// Returns the up or down dispatch's result.
    /// </summary>
    protected bool DispatchMsg<T, U, V>(int msgId, T arg1, U arg2, V arg3, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, int depth = 0)
    {
        bool bFlag = false;

        if (direction == MsgDispatchDir.MDD_UP)
            bFlag = DispatchMsg_Up(msgId, arg1, arg2, arg3, direction);
        else if (direction == MsgDispatchDir.MDD_DOWN)
            bFlag = DispatchMsg_Down(msgId, arg1, arg2, arg3, direction, null, depth);

        else
        {
            // 忽略横向消息
        }

        // 横向分发目前用不到不成熟不处理

        return bFlag;
    }
    /// <summary>
    /// depth is left to its default of 0 on the parent's ProcessMsg.
    /// </summary>
    protected virtual bool DispatchMsg_Up<T, U, V>(int msgId, T arg1, U arg2, V arg3, MsgDispatchDir direction = MsgDispatchDir.MDD_UP)
    {
        bool bFlag = false;

        if (MsgDispatchDir.MDD_UP != direction)
            return bFlag;

        if (null != m_pParentPipe)
        {
            bFlag = m_pParentPipe.ProcessMsg(msgId, arg1, arg2, arg3, direction, this);
        }
        else
        {
        }

        return bFlag;
    }
    protected bool ThrowMsg_Up<T, U, V>(int msgId,T arg1, U arg2, V arg3)
    {
        return DispatchMsg(msgId, arg1, arg2, arg3, MsgDispatchDir.MDD_UP, 0);
    }
    protected bool ThrowMsg_Down<T, U, V>(int msgId, T arg1, U arg2, V arg3)
    {
        return DispatchMsg(msgId, arg1, arg2, arg3, MsgDispatchDir.MDD_DOWN, 0);
    }
  
    /// <summary>
    /// The three arguments become the reflected method's parameters in order when no delegate
    /// exists for the id.
    /// </summary>
    protected bool FindAndExecute<T, U, V>(int msgId, T arg1, U arg2, V arg3)
    {
        if (null == m_dictMsgCall || !m_dictMsgCall.ContainsKey(msgId))
            return ExecuteMsgFunc(msgId, arg1, arg2, arg3);

        bool rlt = false;

        Delegate d;
        if (m_dictMsgCall.TryGetValue(msgId, out d))
        {
            MsgCallback<T, U, V> callback = d as MsgCallback<T, U, V>;
            if (null != callback)
            {
                callback(arg1, arg2, arg3);

                return GetDoEventReturnFlag();
            }
            else
            {
                LSLog.LogErrorFormat("msgId:{0} callback<T,U,V> convert failed", msgId);
            }
        }

        return rlt;
    }

    #endregion

    #region 四个参数

    /// <summary>
    /// Replaces any delegate of any arity already stored for the id.
    /// </summary>
    public void RegisterMsg<T, U, V, X>(int nMsgID, MsgCallback<T, U, V, X> callback)
    {
        if (null != callback)
            AddMsg(nMsgID, callback);
    }
    /// <summary>
    /// Same three steps as the other ProcessMsg overloads, for four arguments.
    /// </summary>
    public virtual bool ProcessMsg<T, U, V, X>(int msgId, T arg1, U arg2, V arg3, X arg4, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, IMsgPipe fromWhere = null, int depth = 0)
    {
        bool bFlag = false;
        bFlag = ExecuteMsg(msgId, arg1, arg2, arg3, arg4);
        if (!bFlag)
            bFlag = SwitchMsgUp2Down(msgId, arg1, arg2, arg3, arg4, ref direction, fromWhere);
        if (!bFlag)
            bFlag = DispatchMsg(msgId, arg1, arg2, arg3, arg4, direction, depth);
        return bFlag;
    }
    protected bool ExecuteMsg<T, U, V, X>(int msg, T arg1, U arg2, V arg3, X arg4)
    {
        bool bFlag = FindAndExecute(msg, arg1, arg2, arg3, arg4);
        SetDoEventReturnFlag(true);
        return bFlag;
    }

    protected bool SwitchMsgUp2Down<T, U, V, X>(int msgId,  T arg1, U arg2, V arg3, X arg4, ref MsgDispatchDir  direction, IMsgPipe fromWhere)
    {
        if (MsgDispatchDir.MDD_UP != direction)
            return false;
        if (!m_bSwitchMsgUp2Down)
            return false;

        return DispatchMsg_Down(msgId, arg1, arg2, arg3, arg4, MsgDispatchDir.MDD_DOWN, fromWhere, 0);
    }

    /// <summary>
    /// Same order, exclusion and stop rule as the other down dispatches.
    /// </summary>
    protected virtual bool DispatchMsg_Down<T, U, V, X>(int msgId, T arg1, U arg2, V arg3, X arg4, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, IMsgPipe except = null, int depth = 0)
    {
        bool bFlag = false;

        if (null == m_listChilePipe)
            return bFlag;

        if (direction != MsgDispatchDir.MDD_DOWN)
            return bFlag;

        depth++;

        for (int i = 0; i < m_listChilePipe.Count; i++)
        {
            if (m_listChilePipe[i] == except)
                continue;

            bFlag = m_listChilePipe[i].ProcessMsg(msgId, arg1, arg2, arg3, arg4, direction, this, depth);

            if (bFlag)
            {
                break;
            }
        }

        return bFlag;
    }

    /// <summary>
    /// Returns the up or down dispatch's result.
    /// </summary>
    protected bool DispatchMsg<T, U, V, X>(int msgId, T arg1, U arg2, V arg3, X arg4, MsgDispatchDir direction = MsgDispatchDir.MDD_DOWN, int depth = 0)
    {
        bool bFlag = false;

        if (direction == MsgDispatchDir.MDD_UP)
            bFlag = DispatchMsg_Up(msgId, arg1, arg2, arg3, arg4, direction);
        else if (direction == MsgDispatchDir.MDD_DOWN)
            bFlag = DispatchMsg_Down(msgId, arg1, arg2, arg3, arg4, direction, null, depth);

        else
        {
            // 忽略横向消息
        }

        // 横向分发目前用不到不成熟不处理

        return bFlag;
    }
    protected virtual bool DispatchMsg_Up<T, U, V, X>(int msgId, T arg1, U arg2, V arg3, X arg4, MsgDispatchDir direction = MsgDispatchDir.MDD_UP)
    {
        bool bFlag = false;

        if (MsgDispatchDir.MDD_UP != direction)
            return bFlag;

        if (null != m_pParentPipe)
        {
            bFlag = m_pParentPipe.ProcessMsg(msgId, arg1, arg2, arg3, arg4, direction, this);
        }
        else
        {
        }

        return bFlag;
    }
    protected bool ThrowMsg_Up<T, U, V, X>(int msgId, T arg1, U arg2, V arg3, X arg4)
    {
        return DispatchMsg(msgId, arg1, arg2, arg3, arg4, MsgDispatchDir.MDD_UP, 0);
    }
    protected bool ThrowMsg_Down<T, U, V, X>(int msgId, T arg1, U arg2, V arg3, X arg4)
    {
        return DispatchMsg(msgId, arg1, arg2, arg3, arg4, MsgDispatchDir.MDD_DOWN, 0);
    }
    
    /// <summary>
    /// The four arguments become the reflected method's parameters in order when no delegate exists
    /// for the id.
    /// </summary>
    protected bool FindAndExecute<T, U, V, X>(int msgId, T arg1, U arg2,V arg3, X arg4)
    {
        if (null == m_dictMsgCall || !m_dictMsgCall.ContainsKey(msgId))
            return ExecuteMsgFunc(msgId, arg1, arg2, arg3, arg4);

        bool rlt = false;

        Delegate d;
        if (m_dictMsgCall.TryGetValue(msgId, out d))
        {
            MsgCallback<T, U, V, X> callback = d as MsgCallback<T, U, V, X>;
            if (null != callback)
            {
                callback(arg1, arg2, arg3, arg4);

                return GetDoEventReturnFlag();
            }
            else
            {
                LSLog.LogErrorFormat("msgId:{0} callback<T,U,V,X> convert failed", msgId);
            }
        }

        return rlt;
    }
    #endregion

    /// <summary>
    /// Searches the public methods of the runtime type, so a subclass's methods count. An unknown
    /// name is ignored, and an overloaded name makes GetMethod throw AmbiguousMatchException.
    /// Unlike delegates, the first method registered for an id is kept and later ones are ignored.
    /// </summary>
    public void RegisterMsg(int nMsgID, string strFuncName)
    {
        System.Reflection.MethodInfo method = GetType().GetMethod(strFuncName);
        if (null != method)
        {
            if (null == m_dictMsgFunc)
                m_dictMsgFunc = new Dictionary<int, MethodInfo>();

            if (m_dictMsgFunc.ContainsKey(nMsgID))
            {
            }
            else
                m_dictMsgFunc.Add(nMsgID, method);
        }
    }

    /// <summary>
    /// Runs the public method registered by name for the id on this node with the message's
    /// arguments. Like a delegate handler, it counts as handled unless it sets the flag to false.
    /// </summary>
    private bool ExecuteMsgFunc(int msgId, params object[] args)
    {
        MethodInfo method;
        if (null == m_dictMsgFunc || !m_dictMsgFunc.TryGetValue(msgId, out method))
            return false;

        // The argument count and types must fit the method's parameters. Invoke throws when they
        // do not, and an exception raised inside the method arrives wrapped in
        // TargetInvocationException.
        method.Invoke(this, args);
        return GetDoEventReturnFlag();
    }
        
    /// <summary>
    /// The indexer set makes the last registration for an id win.
    /// </summary>
    private void AddMsg(int nMsgID, Delegate callback)
    {
        if (m_dictMsgCall == null)
            m_dictMsgCall = new Dictionary<int, Delegate>();

        m_dictMsgCall[nMsgID] = callback;
    }


    /// <summary>
    /// Meant to be called from inside a handler. The value is read right after the handler returns
    /// and is then reset to true.
    /// </summary>
    public void SetDoEventReturnFlag(bool bFlag)
    {
        m_bDoEventReturn = bFlag;
    }

    public bool GetDoEventReturnFlag()
    {
        return m_bDoEventReturn;
    }
        
    #region Msg Pipe 管理
        
    /// <summary>
    /// Plugging a child into its current parent again does nothing, so the child appears only once.
    /// A child of another node is first pulled out there. The child is appended, so down dispatch
    /// tries it after every existing sibling.
    /// </summary>
    public virtual void PlugInMsgPipe(IMsgPipe thePipe)
    {
        if (null == thePipe)
            return;

        if (null != thePipe.m_pParentPipe)
        {
            if (thePipe.m_pParentPipe == this)
            {
                // 重复插入一个节点
                return;
            }

            thePipe.m_pParentPipe.PullOutMsgPipe(thePipe);
        }

        thePipe.m_pParentPipe = this;

        if (null == m_listChilePipe)
            m_listChilePipe = new List<IMsgPipe>();

        m_listChilePipe.Add(thePipe);


    }

    /// <summary>
    /// Detaches only a direct child; a node with another parent, or one not in the list, is left
    /// untouched.
    /// </summary>
    public void PullOutMsgPipe(IMsgPipe thePipe)
    {
        if (null == thePipe)
            return;

        if (thePipe.m_pParentPipe != this)
        {
            return;
        }

        if (null != m_listChilePipe && m_listChilePipe.Contains(thePipe))
        {
            thePipe.m_pParentPipe = null;

            m_listChilePipe.Remove(thePipe);
        }
    }
    #endregion

    #region 管道行为修改ue

    // 是否切换消息派发方向为自上而下
    public void SetSwitchUp2Down(bool bSwitch)
    {
        // This affects only messages that reach this node from below. Messages sent down through
        // it are not switched.
        m_bSwitchMsgUp2Down = bSwitch;
    }

    #endregion

    /// <summary>
    /// Does nothing in this class; it does not detach the node from its parent or children.
    /// </summary>
    public virtual void Destroy()
    {
    }

}
