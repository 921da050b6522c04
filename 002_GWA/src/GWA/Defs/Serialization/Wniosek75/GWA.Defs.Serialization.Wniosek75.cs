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

namespace GWA.Defs.Serialization.Wniosek75
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class PoleType {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string desc;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string edit;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string @readonly;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class PoleNieDotyczyType {
        
        public PoleType NieDotyczy;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class AdresType {
        
        public PoleType Ulica;
        
        public PoleType NrDomu;
        
        public PoleType NrLokalu;
        
        public PoleType Miejscowosc;
        
        public AdresTypeKodPocztowy KodPocztowy;
        
        public PoleType Telefon;
        
        public PoleType Fax;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class AdresTypeKodPocztowy {
        
        public PoleType FormatKodu;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class DaneProjektuType {
        
        public PoleType ProgramOperacyjny;
        
        public PoleType NumerINazwaPriorytetu;
        
        public PoleType NumerINazwaDzialania;
        
        public PoleType Poddzialanie;
        
        public PoleType Instytucja;
        
        public PoleType TytulProjektu;
        
        public DaneProjektuTypeOkresRealizacjiProjektu OkresRealizacjiProjektu;
        
        public PoleType CalyKraj;
        
        [System.Xml.Serialization.XmlElementAttribute("Miejsce")]
        public DaneProjektuTypeMiejsce[] Miejsce;
        
        public PoleType ProjektInnowacyjny;
        
        public PoleType ProjektPonadnarodowy;
        
        public PoleType ProjektZKomponentemPonadnarodowym;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class DaneProjektuTypeOkresRealizacjiProjektu {
        
        public PoleType DataOd;
        
        public PoleType DataDo;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class DaneProjektuTypeMiejsce {
        
        public PoleType Wojewodztwo;
        
        public PoleType Powiat;
        
        public PoleType Gmina;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class WniosekTypeBeneficjent {
        
        public PoleType NazwaProjektodawcy;
        
        public PoleType StatusPrawny;
        
        public PoleType Nip;
        
        public PoleType PolskiNip;
        
        public PoleNieDotyczyType Regon;
        
        public AdresType Adres;
        
        public WniosekTypeBeneficjentOsobaDoKontaktow OsobaDoKontaktow;
        
        public PoleType CzyPartnerzy;
        
        [System.Xml.Serialization.XmlElementAttribute("Partnerzy")]
        public WniosekTypeBeneficjentPartnerzy[] Partnerzy;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class WniosekTypeBeneficjentOsobaDoKontaktow {
        
        public PoleNieDotyczyType AdresPocztyElektronicznej;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class WniosekTypeBeneficjentPartnerzy {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string guid;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string add;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class OswiadczenieType {
        
        public PoleType DataWplynieciaWniosku;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class KlasyfikacjaProjektuType {
        
        public PoleType CelProjektu;
        
        public PoleType Dzialania;
        
        public PoleType Rezultaty;
        
        public PoleType PotencjalProjektodawcy;
        
        public PoleType GrupyDocelowe;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("CelProjektu", IsNullable=false)]
        public CelProjektuType[] CeleProjektu;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Zadanie", IsNullable=false)]
        public ZadanieType[] Zadania;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("CelSzczegolowy", IsNullable=false)]
        public CelSzczegolowyType[] Ryzyko;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("OddzialywanieProjektu", IsNullable=false)]
        public OddzialywanieProjektuType[] OddzialywaniaProjektu;
        
        public PoleType EdycjaKolumnyO;
        
        public KMOType Ogolem;
        
        public KMOType Bezrobotni;
        
        public KMOType WTymOsobyDlugotrwaleBezrobotne;
        
        public KMOType OsobyNieaktywneZawodowo;
        
        public KMOType WTymOsobyUczaceLubKsztalcaceSie;
        
        public KMOType Zatrudnieni;
        
        public KMOType WTymRolnicy;
        
        public KMOType WTymSamozatrudnieni;
        
        public KMOType WTymZatrudnieniWMikroprzedsiebiorstwach;
        
        public KMOType WTymZatrudnieniWMalychPrzedsiebiorstwach;
        
        public KMOType WTymZatrudnieniWSrednichPrzedsiebiorstwach;
        
        public KMOType WTymZatrudnieniWDuzychPrzedsiebiorstwach;
        
        public KMOType WTymZatrudnieniWAdministracjiPublicznej;
        
        public KMOType WTymZatrudnieniWOrganizacjachPozarzadowych;
        
        public KMOType WTymPracownicyWGorszymPolozeniu;
        
        public KMOType WTymCzlonkowieMniejszosciEtnicznychINarodowych;
        
        public KMOType WTymMigranci;
        
        public KMOType WTymOsobyNiepelnosprawne;
        
        public KMOType WTymOsobyZTerenowWiejskich;
        
        public PoleType Mikroprzedsiebiorstwa;
        
        public PoleType MalePrzedsiebiorstwa;
        
        public PoleType SredniePrzedsiebiorstwa;
        
        public PoleType DuzePrzedsiebiorstwa;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class KMOType {
        
        public PoleType K;
        
        public PoleType M;
        
        public PoleType O;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class CelProjektuType {
        
        [System.Xml.Serialization.XmlElementAttribute("SzczegolyCelu")]
        public SzczegolyCeluType[] SzczegolyCelu;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string czyCelGlowny;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class SzczegolyCeluType {
        
        public PoleType Wskaznik;
        
        public KMOType WartoscObecnaWskaznika;
        
        public KMOType WartoscDocelowaWskaznika;
        
        public PoleType ZrodloWerfikacji;
        
        public PoleType EdycjaKolumnyO;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class ZadanieType {
        
        public PoleType OpisSzczegolowy;
        
        public CeleSzczegoloweType CeleSzczegolowe;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string rodzaj;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string guid;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class CeleSzczegoloweType {
        
        [System.Xml.Serialization.XmlElementAttribute("CelSzczegolowy")]
        public CelSzczegolowyType[] CelSzczegolowy;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string viewMode;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class CelSzczegolowyType {
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Sytuacja", IsNullable=false)]
        public SytuacjaType[] SytuacjeRyzyka;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string rodzaj;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class SytuacjaType {
        
        public PoleType SposobIdentyfikacji;
        
        public PoleType Zapobieganie;
        
        public PoleType Minimalizowanie;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class OddzialywanieProjektuType {
        
        public PoleType OczekiwanyEfekt;
        
        public PoleType OpisWplywuRealizacji;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string rodzaj;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class BudzetProjektuType {
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Kategoria", IsNullable=false)]
        public KategoriaType[] KategoriaWydatku;
        
        public PoleType KosztNaUczestnika;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class SzczegolowyBudzetProjektuType {
        
        public PoleType ZaliczycDoPomocyPublicznej;
        
        public PoleType ObjetePomocaPubliczna;
        
        public PoleType LiczycProcentyKP;
        
        public PoleType MetodologiaWyliczenia;
        
        public NieDotyczyKosztyPosrednie NieDotyczyKosztyPosrednie;
        
        [System.Xml.Serialization.XmlElementAttribute("Kategoria")]
        public KategoriaType[] Kategoria;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Uzasadnienie", IsNullable=false)]
        public UzasadnienieType[] Uzasadnieniekosztow;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class KategoriaType {
        
        [System.Xml.Serialization.XmlElementAttribute("Kategoria")]
        public KategoriaType[] Kategoria;
        
        [System.Xml.Serialization.XmlElementAttribute("Rok")]
        public RokType[] Rok;
        
        public PoleType Ogolem;
        
        public PoleType Razem;
        
        public PoleType Pozycja;
        
        public PoleType CrossFinancing;
        
        public PoleType PomocPubliczna;
        
        public PoleType StawkaJednostkowa;
        
        public PoleType ZadaniaZlecone;
        
        public PoleType JednostkaMiary;
        
        public PoleType KosztyPosrednie;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string desc;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string kind;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string applyTo;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string guid;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string add;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string csvType;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string num;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string edit;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string @break;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string v;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class RokType {
        
        public PoleType Suma;
        
        public PoleType Ilosc;
        
        public PoleType CenaJednostkowa;
        
        public PoleType Lacznie;
        
        [System.Xml.Serialization.XmlElementAttribute("Okres")]
        public PoleType[] Okres;
        
        [System.Xml.Serialization.XmlElementAttribute("Beneficjent")]
        public PoleType[] Beneficjent;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string val;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string edit;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string @readonly;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class UzasadnienieType {
        
        public PoleType Lp;
        
        public PoleType Tresc;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string add;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class HarmonogramRealizacjiProjektuType {
        
        [System.Xml.Serialization.XmlArrayItemAttribute("EtapHarmonogramu", IsNullable=false)]
        public EtapHarmonogramuType[] Harmonogram;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class EtapHarmonogramuType {
        
        [System.Xml.Serialization.XmlElementAttribute("Etap")]
        public EtapType[] Etap;
        
        public PoleType PozycjaHarmonogramu;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string guidZadanie;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string guid;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string add;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.generatorwnioskow.efs.gov.pl/gwa43.xsd")]
    public partial class EtapType {
        
        public PoleType Opis;
        
        [System.Xml.Serialization.XmlElementAttribute("Rok")]
        public RokType[] Rok;
        
        public PoleType Razem;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string guid;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string guidPersonel;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string add;
    }
}
