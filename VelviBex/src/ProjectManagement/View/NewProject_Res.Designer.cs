namespace VelviBex.ProjectManagement.View {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  public class NewProject_Res {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal NewProject_Res() {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager {
      get {
        if (object.ReferenceEquals(resourceMan, null)) {
          global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.ProjectManagement.View.NewProject_Res", typeof(NewProject_Res).Assembly);
          resourceMan = temp;
        }
        return resourceMan;
      }
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Globalization.CultureInfo Culture {
      get {
        return resourceCulture;
      }
      set {
        resourceCulture = value;
      }
    }
    
    public static string cancelButton {
      get {
        return ResourceManager.GetString("cancelButton", resourceCulture);
      }
    }
    
    public static string invalid {
      get {
        return ResourceManager.GetString("invalid", resourceCulture);
      }
    }
    
    public static string okButton {
      get {
        return ResourceManager.GetString("okButton", resourceCulture);
      }
    }

    public static string title {
      get {
        return ResourceManager.GetString("title", resourceCulture);
      }
    }
    
    public static string warning {
      get {
        return ResourceManager.GetString("warning", resourceCulture);
      }
    }
  }
}
