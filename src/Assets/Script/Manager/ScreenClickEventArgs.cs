using System;
using UnityEngine;

namespace Assets.Script.Manager
{
    /// <summary>A click anywhere on the screen, with the object hit.</summary>
    public class ScreenClickEventArgs : EventArgs
    {
        public GameObject onClickGameObj;

        public ScreenClickEventArgs(GameObject onClickGameObj)
        {
            this.onClickGameObj = onClickGameObj;
        }
    }
}
