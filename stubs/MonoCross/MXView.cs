// Stand-in for the view registry of MonoCross (IMXView, MXViewPerspective, the container's view map).
using System;
using System.Collections.Generic;

namespace MonoCross
{
    public interface IMXView
    {
        void SetModel(object model);
    }
}

namespace MonoCross.Navigation
{
    /// <summary>
    /// A model type with a perspective string ("" by default) names one view.
    /// </summary>
    public class MXViewPerspective
    {
        public MXViewPerspective(Type modelType, string perspective)
        {
            ModelType = modelType;
            Perspective = perspective ?? "";
        }

        public Type ModelType { get; private set; }
        public string Perspective { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as MXViewPerspective;
            return other != null && other.ModelType == ModelType && other.Perspective == Perspective;
        }

        public override int GetHashCode()
        {
            return ModelType.GetHashCode() ^ Perspective.GetHashCode();
        }
    }
}

namespace MonoCross.Droid.Views
{
    using MonoCross.Navigation;

    /// <summary>
    /// The view types registered per perspective, and the view instances added by their views.
    /// </summary>
    public class MXViewMap
    {
        private readonly Dictionary<MXViewPerspective, Type> types = new Dictionary<MXViewPerspective, Type>();
        private readonly Dictionary<MXViewPerspective, IMXView> views = new Dictionary<MXViewPerspective, IMXView>();

        internal void Add(MXViewPerspective perspective, Type viewType, IMXView view)
        {
            types[perspective] = viewType;
            if (view != null)
                views[perspective] = view;
        }

        internal void Remove(IMXView view)
        {
            foreach (var entry in new List<KeyValuePair<MXViewPerspective, IMXView>>(views))
            {
                if (entry.Value == view)
                    views.Remove(entry.Key);
            }
        }

        internal Type GetViewType(MXViewPerspective perspective)
        {
            Type viewType;
            types.TryGetValue(perspective, out viewType);
            return viewType;
        }

        public MXViewPerspective GetViewPerspectiveForViewType(Type viewType)
        {
            foreach (var entry in types)
            {
                if (entry.Value == viewType)
                    return entry.Key;
            }
            return null;
        }

        public IMXView GetView(MXViewPerspective perspective)
        {
            IMXView view = null;
            if (perspective != null)
                views.TryGetValue(perspective, out view);
            return view;
        }
    }
}
