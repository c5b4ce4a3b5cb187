/*
 * Marks a class with the view model type it pairs with, plus a flag for whether it is a child view
 * of the main page.
 */
using System;

namespace Lorrorix.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ChildViewModelAttribute : Attribute
    {
        public Type ViewModelType { get; set; }
        public bool IsMainPageChildView { get; set; }

        public ChildViewModelAttribute(Type viewModelType, bool isMainPageChildView = false)
        {
            IsMainPageChildView = isMainPageChildView;
            ViewModelType = viewModelType;
        }
    }
}
