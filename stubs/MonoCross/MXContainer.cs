// Stand-in for MonoCross.Navigation.MXContainer (MonoCross): matches a URI to a controller, loads it and hands the view type to the platform.
using System;
using System.Collections.Generic;
using MonoCross.Droid;
using MonoCross.Droid.Views;

namespace MonoCross.Navigation
{
    public class MXContainer
    {
        private readonly MXApplication app;
        private readonly Dictionary<Type, object> models = new Dictionary<Type, object>();

        private MXContainer(MXApplication app)
        {
            this.app = app;
        }

        public static MXContainer Instance { get; private set; }

        /// <summary>
        /// True when the last Navigate matched a route and its controller loaded a model.
        /// </summary>
        public static bool bValidNavigate;

        public MXViewMap Views { get; } = new MXViewMap();

        public static void Initialize(MXApplication application)
        {
            Instance = new MXContainer(application);
            application.OnAppLoad();
        }

        public static void AddView<T>(Type viewType, string perspective = "")
        {
            Instance.Views.Add(new MXViewPerspective(typeof(T), perspective), viewType, null);
        }

        public static void AddView<T>(IMXView view, string perspective = "")
        {
            Instance.Views.Add(new MXViewPerspective(typeof(T), perspective), view.GetType(), view);
        }

        /// <summary>
        /// Loads the controller of the route; the string Load returns is a route to navigate on to,
        /// or else the perspective whose view is shown with the loaded model.
        /// </summary>
        public static void Navigate(string url)
        {
            bValidNavigate = false;

            Dictionary<string, string> parameters;
            IMXController controller = Instance.app.NavigationMap.Match(url.TrimEnd('/'), out parameters);
            if (controller == null)
                return;

            string result;
            try
            {
                result = controller.Load(parameters);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Navigate " + url + " failed: " + ex.Message);
                return;
            }

            string next = (result ?? "").TrimEnd('/');
            Dictionary<string, string> nextParameters;
            if (next.Length > 0 && Instance.app.NavigationMap.Match(next, out nextParameters) != null)
            {
                Navigate(next);
                return;
            }

            object model = controller.GetModel();
            if (model == null)
                return;

            bValidNavigate = true;
            Instance.models[controller.ModelType] = model;

            var perspective = new MXViewPerspective(controller.ModelType, result);
            IMXView view = Instance.Views.GetView(perspective);
            if (view != null)
                view.SetModel(model);

            Type viewType = Instance.Views.GetViewType(perspective);
            if (viewType != null && MXDroidContainer.NavigationHandler != null)
                MXDroidContainer.NavigationHandler(viewType);
        }

        /// <summary>
        /// A destroyed view is shown no more: the next navigation to its model makes a new one.
        /// </summary>
        internal static void RemoveView(IMXView view)
        {
            if (Instance != null)
                Instance.Views.Remove(view);
        }

        internal static object GetModel(Type modelType)
        {
            object model = null;
            if (Instance != null)
                Instance.models.TryGetValue(modelType, out model);
            return model;
        }
    }
}
