using UnityEngine;

//!
//! \brief     Iterate function type used in Extention functions that browse a game object hierarchy
//!
public delegate void RecursiveGameObjectDelegate(GameObject obj);
