/*
 * Gives cached access to a BarContainer child and its bg, red, yellow, green and mask children,
 * found by path under this transform. Each property searches on first access and reuses the result
 * afterward. Initialize resolves all six at once, replacing any cached values.
 */
using UnityEngine;
using UnityEngine.UI;

public class SourceContainer : MonoBehaviour {

    protected Transform _BarContainer;
    public Transform BarContainer {
        get {
            // A child that is not found leaves the field null, so the search repeats on every
            // later access.
            if (_BarContainer == null) {
                _BarContainer = transform.FindChild("BarContainer");
            }
            return _BarContainer;
        }
    }

    protected Transform _Bg;
    public Transform Bg {
        get {
            if (_Bg == null) {
                _Bg = transform.FindChild("BarContainer/bg");
            }
            return _Bg;
        }
    }

    protected Transform _Red;
    public Transform Red {
        get {
            if (_Red == null) {
                _Red = transform.FindChild("BarContainer/red");
            }
            return _Red;
        }
    }

    protected Transform _Yellow;
    public Transform Yellow {
        get {
            if (_Yellow == null) {
                _Yellow = transform.FindChild("BarContainer/yellow");
            }
            return _Yellow;
        }
    }

    protected Transform _Green;
    public Transform Green {
        get {
            if (_Green == null) {
                _Green = transform.FindChild("BarContainer/green");
            }
            return _Green;
        }
    }

    protected Transform _Mask;
    public Transform Mask {
        get {
            if (_Mask == null) {
                _Mask = transform.FindChild("BarContainer/mask");
            }
            return _Mask;
        }
    }

    public void Initialize() {
        // Re-runs every lookup regardless of what is cached, so it also refreshes references after
        // the hierarchy changes.
        _BarContainer = transform.FindChild("BarContainer");
        _Bg = transform.FindChild("BarContainer/bg");
        _Red = transform.FindChild("BarContainer/red");
        _Yellow = transform.FindChild("BarContainer/yellow");
        _Green = transform.FindChild("BarContainer/green");
        _Mask = transform.FindChild("BarContainer/mask");
    }
}
