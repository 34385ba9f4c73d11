namespace IxriRex {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant {
    }
}
