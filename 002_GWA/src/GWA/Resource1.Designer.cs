namespace GWA {
    
    
    internal class Resource1 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resource1() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GWA.Resource1", typeof(Resource1).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
