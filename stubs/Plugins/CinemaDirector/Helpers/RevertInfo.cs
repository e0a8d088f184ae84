// Stand-in for Cinema Director's RevertInfo: a recorded value of an object's property, field or one-argument method, put back by Revert.
using System.Reflection;
using UnityEngine;

namespace CinemaDirector.Helpers
{
    public class RevertInfo
    {
        private readonly object _instance;
        private readonly string _memberName;
        private readonly object _value;

        public RevertInfo(MonoBehaviour owner, object instance, string memberName, object value)
        {
            _instance = instance;
            _memberName = memberName;
            _value = value;
        }

        public void Revert()
        {
            System.Type type = _instance.GetType();
            PropertyInfo property = type.GetProperty(_memberName);
            if (property != null && property.CanWrite)
            {
                property.SetValue(_instance, _value, null);
                return;
            }
            FieldInfo field = type.GetField(_memberName);
            if (field != null)
            {
                field.SetValue(_instance, _value);
                return;
            }
            MethodInfo method = _value == null ? null : type.GetMethod(_memberName, new[] { _value.GetType() });
            if (method != null)
            {
                method.Invoke(_instance, new[] { _value });
            }
        }
    }
}
