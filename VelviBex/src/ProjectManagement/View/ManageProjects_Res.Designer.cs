namespace VelviBex.ProjectManagement.View {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ManageProjects_Res {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ManageProjects_Res() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelviBex.ProjectManagement.View.ManageProjects_Res", typeof(ManageProjects_Res).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Adresse IP :.
        /// </summary>
        public static string adressIpLabel {
            get {
                return ResourceManager.GetString("adressIpLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler.
        /// </summary>
        public static string cancelButton {
            get {
                return ResourceManager.GetString("cancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Connexion en cours + loader + .
        /// </summary>
        public static string connect {
            get {
                return ResourceManager.GetString("connect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Courante.
        /// </summary>
        public static string currentRadio {
            get {
                return ResourceManager.GetString("currentRadio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        public static string delDraftButton {
            get {
                return ResourceManager.GetString("delDraftButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        public static string delServerButton {
            get {
                return ResourceManager.GetString("delServerButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Répertoire :.
        /// </summary>
        public static string directoryLabel {
            get {
                return ResourceManager.GetString("directoryLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les archives sont triés chronologiquement, ligne par ligne, du plus récent au plus ancien..
        /// </summary>
        public static string dirsDescription {
            get {
                return ResourceManager.GetString("dirsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tous les installations.
        /// </summary>
        public static string draftsLabel {
            get {
                return ResourceManager.GetString("draftsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chercher.
        /// </summary>
        public static string fileButton {
            get {
                return ResourceManager.GetString("fileButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fichier :.
        /// </summary>
        public static string fileLabel {
            get {
                return ResourceManager.GetString("fileLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Depuis le disque.
        /// </summary>
        public static string fromDiskLabel {
            get {
                return ResourceManager.GetString("fromDiskLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Historique.
        /// </summary>
        public static string history {
            get {
                return ResourceManager.GetString("history", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Précédente.
        /// </summary>
        public static string historyRadio {
            get {
                return ResourceManager.GetString("historyRadio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Installations.
        /// </summary>
        public static string installationsLabel {
            get {
                return ResourceManager.GetString("installationsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Recharger.
        /// </summary>
        public static string lastConnectionsListContextImport {
            get {
                return ResourceManager.GetString("lastConnectionsListContextImport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dernières connexions.
        /// </summary>
        public static string lastConnLabel {
            get {
                return ResourceManager.GetString("lastConnLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Charger.
        /// </summary>
        public static string load {
            get {
                return ResourceManager.GetString("load", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau.
        /// </summary>
        public static string newDraftButton {
            get {
                return ResourceManager.GetString("newDraftButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau.
        /// </summary>
        public static string newProjectButton {
            get {
                return ResourceManager.GetString("newProjectButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez choisir.
        /// </summary>
        public static string notChosen {
            get {
                return ResourceManager.GetString("notChosen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Depuis le disque.
        /// </summary>
        public static string offLineLabel {
            get {
                return ResourceManager.GetString("offLineLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Depuis un serveur.
        /// </summary>
        public static string onLineLabel {
            get {
                return ResourceManager.GetString("onLineLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actualiser.
        /// </summary>
        public static string refreshInstallationsListButton {
            get {
                return ResourceManager.GetString("refreshInstallationsListButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Retour.
        /// </summary>
        public static string returnButton {
            get {
                return ResourceManager.GetString("returnButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modèles.
        /// </summary>
        public static string samplesButton {
            get {
                return ResourceManager.GetString("samplesButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Recherche des serveurs en cours + loader + .
        /// </summary>
        public static string Searching {
            get {
                return ResourceManager.GetString("Searching", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Serveurs.
        /// </summary>
        public static string serversLabel {
            get {
                return ResourceManager.GetString("serversLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modèles.
        /// </summary>
        public static string templateLabel {
            get {
                return ResourceManager.GetString("templateLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Projets.
        /// </summary>
        public static string title {
            get {
                return ResourceManager.GetString("title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez choisir une installation.
        /// </summary>
        public static string titleChoose {
            get {
                return ResourceManager.GetString("titleChoose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importer.
        /// </summary>
        public static string treeContextImportTemplate {
            get {
                return ResourceManager.GetString("treeContextImportTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Etendre les versions.
        /// </summary>
        public static string treeContextNewTemplate {
            get {
                return ResourceManager.GetString("treeContextNewTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ouvrir.
        /// </summary>
        public static string treeContextOpen {
            get {
                return ResourceManager.GetString("treeContextOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        public static string treeContextRemoveProject {
            get {
                return ResourceManager.GetString("treeContextRemoveProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        public static string treeContextRemoveTemplate {
            get {
                return ResourceManager.GetString("treeContextRemoveTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        public static string treeContextRemoveVersion {
            get {
                return ResourceManager.GetString("treeContextRemoveVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Renommer.
        /// </summary>
        public static string treeContextRenameProject {
            get {
                return ResourceManager.GetString("treeContextRenameProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Renommer.
        /// </summary>
        public static string treeContextRenameTemplate {
            get {
                return ResourceManager.GetString("treeContextRenameTemplate", resourceCulture);
            }
        }
    }
}
