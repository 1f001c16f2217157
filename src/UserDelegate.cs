/*
 * Callback signatures that receive their trigger or trigger linker plus any extra arguments.
 */
using UnityEngine;


public delegate void UserDelegateFun(UserDelegateTriggle triggle,params object[] args);
public delegate void UserDelegateLinkerFun(UserDelegateTriggleLinker triggleLinker,params object[] args);

public class UserDelegateTriggle { }
public class UserDelegateTriggleLinker { }
