namespace QuabeRex
{
    /// <summary>
    /// ModelBinder with a typed value.
    /// </summary>
    public static class ModelBinder<T>
    {
        public static void Invoke(string propKey, T value = default(T))
        {
            ModelBinder.OnPropChanged(propKey, value);
        }
    }
}
