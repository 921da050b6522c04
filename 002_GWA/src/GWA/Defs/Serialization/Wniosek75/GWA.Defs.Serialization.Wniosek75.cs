namespace GWA.Defs.Serialization.Wniosek75
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd", IsNullable=false)]
    public partial class Dokumenty {
        
        private WniosekType wniosekField;
        
        [System.Xml.Serialization.XmlIgnore()]
        private SumaKontrolnaType sumaKontrolnaField;
        
        public WniosekType Wniosek {
            get {
                return this.wniosekField;
            }
            set {
                this.wniosekField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public SumaKontrolnaType SumaKontrolna {
            get {
                return this.sumaKontrolnaField;
            }
            set {
                this.sumaKontrolnaField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class WniosekType {
        
        private NumerWersjiType numerWersjiField;
        
        private DaneProjektuType daneProjektuField;
        
        private KlasyfikacjaProjektuType klasyfikacjaProjektuField;
        
        private WniosekTypeBeneficjent beneficjentField;
        
        private OswiadczenieType oswiadczenieField;

        private BudzetProjektuType budzetProjektuField;

        private HarmonogramRealizacjiProjektuType harmonogramRealizacjiProjektuField;
        
        private SzczegolowyBudzetProjektuType szczegolowyBudzetProjektuField;

        private CzystyType czystyField;

        public NumerWersjiType NumerWersji {
            get {
                return this.numerWersjiField;
            }
            set {
                this.numerWersjiField = value;
            }
        }
        
        public DaneProjektuType DaneProjektu {
            get {
                return this.daneProjektuField;
            }
            set {
                this.daneProjektuField = value;
            }
        }
        
        public KlasyfikacjaProjektuType KlasyfikacjaProjektu {
            get {
                return this.klasyfikacjaProjektuField;
            }
            set {
                this.klasyfikacjaProjektuField = value;
            }
        }
        
        public WniosekTypeBeneficjent Beneficjent {
            get {
                return this.beneficjentField;
            }
            set {
                this.beneficjentField = value;
            }
        }

        public OswiadczenieType Oswiadczenie {
            get {
                return this.oswiadczenieField;
            }
            set {
                this.oswiadczenieField = value;
            }
        }
        
        public BudzetProjektuType BudzetProjektu {
            get {
                return this.budzetProjektuField;
            }
            set {
                this.budzetProjektuField = value;
            }
        }

        public HarmonogramRealizacjiProjektuType HarmonogramRealizacjiProjektu {
            get {
                return this.harmonogramRealizacjiProjektuField;
            }
            set {
                this.harmonogramRealizacjiProjektuField = value;
            }
        }
        
        public SzczegolowyBudzetProjektuType SzczegolowyBudzetProjektu {
            get {
                return this.szczegolowyBudzetProjektuField;
            }
            set {
                this.szczegolowyBudzetProjektuField = value;
            }
        }
        
        public CzystyType Czysty {
            get {
                return this.czystyField;
            }
            set {
                this.czystyField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class NumerWersjiType {
        
        private string valField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val {
            get {
                return this.valField;
            }
            set {
                this.valField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class SumaKontrolnaType {
        
        private string valField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val {
            get {
                return this.valField;
            }
            set {
                this.valField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class CzystyType {
        
        private string valField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val {
            get {
                return this.valField;
            }
            set {
                this.valField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class NieDotyczyKosztyPosrednie {
        
        private string valField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val {
            get {
                return this.valField;
            }
            set {
                this.valField = value;
            }
        }
    }
}
