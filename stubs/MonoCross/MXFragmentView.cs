// Stand-in for MonoCross.Droid.MXFragmentView<T> and MXListFragmentView<T> (MonoCross): Android fragments that hold
// the model their controller loaded. A view made by the navigation handler takes the last model loaded for its type.
using Android.App;
using MonoCross.Navigation;

namespace MonoCross.Droid
{
    public abstract class MXFragmentView<T> : Fragment, IMXView
    {
        protected MXFragmentView()
        {
            object model = MXContainer.GetModel(typeof(T));
            if (model != null)
                Model = (T)model;
        }

        public T Model { get; set; }

        public virtual void Render()
        {
        }

        void IMXView.SetModel(object model)
        {
            Model = (T)model;
            Render();
        }

        public override void OnDestroy()
        {
            MXContainer.RemoveView(this);
            base.OnDestroy();
        }
    }

    public abstract class MXListFragmentView<T> : ListFragment, IMXView
    {
        protected MXListFragmentView()
        {
            object model = MXContainer.GetModel(typeof(T));
            if (model != null)
                Model = (T)model;
        }

        public T Model { get; set; }

        public virtual void OnViewModelChanged(object model)
        {
        }

        public virtual void Render()
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            OnViewModelChanged(Model);
            Render();
        }

        void IMXView.SetModel(object model)
        {
            Model = (T)model;
            OnViewModelChanged(model);
            Render();
        }

        public override void OnDestroy()
        {
            MXContainer.RemoveView(this);
            base.OnDestroy();
        }
    }
}
