using System;
using System.Collections.Generic;
using UnityEngine;

// Reference class
namespace MIDALIN.Backend
{
    /// <summary>
    /// Refs are objects that hold reference to state variables, mostly to use when locking via math
    /// It hinges on the usage of a lambda function to access the variable
    /// </summary>
    public sealed class Ref
    {
        public class RefException : Exception
        {
            public RefException()
            {
            }

            public RefException(string msg) : base(msg)
            {
            }
        }

        /// <summary>
        /// Static, so it is shared by every Ref and lives for the whole run.
        /// </summary>
        public static Dictionary<int, Ref> RefList = new Dictionary<int, Ref>();
        private Func<object> _get;
        private Func<object, object> _getParam;
        private object _param;
        private Action<object> _set;
        private string _label;

        public Ref(Func<object> getter, Action<object> setter)
        {
            this._get = getter;
            this._getParam = null;
            this._set = setter;
        }

        /// <summary>
        /// The param is kept and passed to the getter on every read of Value.
        /// </summary>
        public Ref(Func<object, object> getter, Action<object> setter, object param)
        {
            this._getParam = getter;
            this._param = param;
            this._set = setter;
        }

        public object Value
        {
            // Only the second constructor sets _getParam, so its presence selects which getter
            // runs.
            get { return _getParam == null ? _get() : _getParam(_param); }
            set { _set(value); }
        }

        public string Label {
            get {
                // Only the raw label is stored. It goes through Locale._ on each read.
                return Locale._(_label);
            }
            set {
                _label = value;
            }
        }
    }
}
