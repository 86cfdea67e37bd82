// Stand-in for MonoCross.Navigation.MXController<T> (MonoCross): a controller loads its model for a matched URI.
using System;
using System.Collections.Generic;

namespace MonoCross.Navigation
{
    public interface IMXController
    {
        Type ModelType { get; }
        object GetModel();
        string Load(Dictionary<string, string> parameters);
    }

    public abstract class MXController<T> : IMXController
    {
        public T Model { get; set; }

        Type IMXController.ModelType
        {
            get { return typeof(T); }
        }

        object IMXController.GetModel()
        {
            return Model;
        }

        public abstract string Load(Dictionary<string, string> parameters);
    }
}
