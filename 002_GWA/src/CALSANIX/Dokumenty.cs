using System;
using System.Web;
using System.Web.Security;
using System.Net.Security;
using System.Security.Cryptography;
using System.Xml;
using Formularz_wniosku23;

namespace CALSANIX
{
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class DokumentyWniosekHarmonogramRealizacjiProjektuHarmonogramEtapHarmonogramu
    {
        private DokumentyWniosekHarmonogramRealizacjiProjektuHarmonogramEtapHarmonogramuEtap[] etapField;
        private DokumentyWniosekHarmonogramRealizacjiProjektuHarmonogramEtapHarmonogramuPozycjaHarmonogramu[] pozycjaHarmonogramuField;
        private string addField;
        private string breakField;
        private string guidZadanieField;
        private string vField;

        [System.Xml.Serialization.XmlElement("Etap", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DokumentyWniosekHarmonogramRealizacjiProjektuHarmonogramEtapHarmonogramuEtap[] Etap
        {
            get { return this.etapField; }
            set { this.etapField = value; }
        }

        [System.Xml.Serialization.XmlElement("PozycjaHarmonogramu", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DokumentyWniosekHarmonogramRealizacjiProjektuHarmonogramEtapHarmonogramuPozycjaHarmonogramu[] PozycjaHarmonogramu
        {
            get { return this.pozycjaHarmonogramuField; }
            set { this.pozycjaHarmonogramuField = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string @add
        {
            get { return this.addField; }
            set { this.addField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        [System.Xml.Serialization.XmlAttribute]
        public string @break
        {
            get { return this.breakField; }
            set { this.breakField = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string guidZadanie
        {
            get { return this.guidZadanieField; }
            set { this.guidZadanieField = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.Xml.Serialization.XmlIgnore]
        public string v
        {
            get { return this.vField; }
            set { this.vField = value; }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class DokumentyWniosekHarmonogramRealizacjiProjektuHarmonogramEtapHarmonogramuEtap
    {
        private DokumentyWniosekHarmonogramRealizacjiProjektuHarmonogramEtapHarmonogramuEtapOpis[] opisField;
        private Rok[] rokField;
        private Pozycja[] pozycjaField;
        private string addField;
        private string breakField;
        private string guidField;

        [System.Xml.Serialization.XmlElement("Opis", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DokumentyWniosekHarmonogramRealizacjiProjektuHarmonogramEtapHarmonogramuEtapOpis[] Opis
        {
            get { return this.opisField; }
            set { this.opisField = value; }
        }

        [System.Xml.Serialization.XmlElement("Rok")]
        public Rok[] Rok
        {
            get { return this.rokField; }
            set { this.rokField = value; }
        }

        [System.Xml.Serialization.XmlElement("Pozycja")]
        public Pozycja[] Pozycja
        {
            get { return this.pozycjaField; }
            set { this.pozycjaField = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string @add
        {
            get { return this.addField; }
            set { this.addField = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        [System.Xml.Serialization.XmlIgnore]
        public string @break
        {
            get { return this.breakField; }
            set { this.breakField = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string guid
        {
            get { return this.guidField; }
            set { this.guidField = value; }
        }
    }

    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class DokumentyWniosekHarmonogramRealizacjiProjektuHarmonogramEtapHarmonogramuEtapOpis
    {
        private string valField;
        private string breakField;
        private string editField;
        private string descField;

        [System.Xml.Serialization.XmlAttribute]
        public string val
        {
            get { return this.valField; }
            set { this.valField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        [System.Xml.Serialization.XmlAttribute]
        public string @break
        {
            get { return this.breakField; }
            set { this.breakField = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string edit
        {
            get { return this.editField; }
            set { this.editField = value; }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string desc
        {
            get { return this.descField; }
            set { this.descField = value; }
        }
    }

    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.ComponentModel.DesignerCategory("code")]
    public class DokumentyWniosekHarmonogramRealizacjiProjektuHarmonogramEtapHarmonogramuPozycjaHarmonogramu
    {
        private string valField;

        [System.Xml.Serialization.XmlAttribute]
        public string val
        {
            get { return this.valField; }
            set { this.valField = value; }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class DokumentyWniosekSzczegolowyBudzetProjektu
    {
        private DokumentyWniosekSzczegolowyBudzetProjektuLiczycProcentyKP[] liczycProcentyKPField;
        private DokumentyWniosekSzczegolowyBudzetProjektuObjetePomocaPubliczna[] objetePomocaPublicznaField;
        private DokumentyWniosekSzczegolowyBudzetProjektuKosztyPosrednieStawkaJednostkowa[] kosztyPosrednieStawkaJednostkowaField;
        private DokumentyWniosekSzczegolowyBudzetProjektuKosztyPosrednieZadanieZlecone[] kosztyPosrednieZadanieZleconeField;
        private Kategoria[] kategoriaField;
        private Uzasadnienie[] uzasadnieniekosztowField;
        private DokumentyWniosekSzczegolowyBudzetProjektuMetodologiaWyliczenia[] metodologiaWyliczeniaField;
        private DokumentyWniosekSzczegolowyBudzetProjektuZaliczycDoPomocyPublicznej[] zaliczycDoPomocyPublicznejField;
        private DokumentyWniosekSzczegolowyBudzetProjektuNieDotyczyKosztyPosrednie[] nieDotyczyKosztyPosrednieField;

        [System.Xml.Serialization.XmlElement("LiczycProcentyKP", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DokumentyWniosekSzczegolowyBudzetProjektuLiczycProcentyKP[] LiczycProcentyKP
        {
            get { return this.liczycProcentyKPField; }
            set { this.liczycProcentyKPField = value; }
        }

        [System.Xml.Serialization.XmlElement("ObjetePomocaPubliczna", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DokumentyWniosekSzczegolowyBudzetProjektuObjetePomocaPubliczna[] ObjetePomocaPubliczna
        {
            get { return this.objetePomocaPublicznaField; }
            set { this.objetePomocaPublicznaField = value; }
        }

        [System.Xml.Serialization.XmlElement("KosztyPosrednieStawkaJednostkowa", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DokumentyWniosekSzczegolowyBudzetProjektuKosztyPosrednieStawkaJednostkowa[] KosztyPosrednieStawkaJednostkowa
        {
            get { return this.kosztyPosrednieStawkaJednostkowaField; }
            set { this.kosztyPosrednieStawkaJednostkowaField = value; }
        }

        [System.Xml.Serialization.XmlElement("KosztyPosrednieZadanieZlecone", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DokumentyWniosekSzczegolowyBudzetProjektuKosztyPosrednieZadanieZlecone[] KosztyPosrednieZadanieZlecone
        {
            get { return this.kosztyPosrednieZadanieZleconeField; }
            set { this.kosztyPosrednieZadanieZleconeField = value; }
        }

        [System.Xml.Serialization.XmlElement("Kategoria")]
        public Kategoria[] Kategoria
        {
            get { return this.kategoriaField; }
            set { this.kategoriaField = value; }
        }

        [System.Xml.Serialization.XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItem("Uzasadnienie", typeof(Uzasadnienie), IsNullable = false)]
        public Uzasadnienie[] Uzasadnieniekosztow
        {
            get { return this.uzasadnieniekosztowField; }
            set { this.uzasadnieniekosztowField = value; }
        }

        [System.Xml.Serialization.XmlElement("MetodologiaWyliczenia", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DokumentyWniosekSzczegolowyBudzetProjektuMetodologiaWyliczenia[] MetodologiaWyliczenia
        {
            get { return this.metodologiaWyliczeniaField; }
            set { this.metodologiaWyliczeniaField = value; }
        }

        [System.Xml.Serialization.XmlElement("ZaliczycDoPomocyPublicznej", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DokumentyWniosekSzczegolowyBudzetProjektuZaliczycDoPomocyPublicznej[] ZaliczycDoPomocyPublicznej
        {
            get { return this.zaliczycDoPomocyPublicznejField; }
            set { this.zaliczycDoPomocyPublicznejField = value; }
        }

        [System.Xml.Serialization.XmlElement("NieDotyczyKosztyPosrednie", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DokumentyWniosekSzczegolowyBudzetProjektuNieDotyczyKosztyPosrednie[] NieDotyczyKosztyPosrednie
        {
            get { return this.nieDotyczyKosztyPosrednieField; }
            set { this.nieDotyczyKosztyPosrednieField = value; }
        }
    }

    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough]
    public class DokumentyWniosekSzczegolowyBudzetProjektuLiczycProcentyKP
    {
        private string valField;

        [System.Xml.Serialization.XmlAttribute]
        public string val
        {
            get { return this.valField; }
            set { this.valField = value; }
        }
    }

    [System.Serializable]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class DokumentyWniosekSzczegolowyBudzetProjektuObjetePomocaPubliczna
    {
        private string valField;

        [System.Xml.Serialization.XmlAttribute]
        public string val
        {
            get { return this.valField; }
            set { this.valField = value; }
        }
    }

    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class DokumentyWniosekSzczegolowyBudzetProjektuKosztyPosrednieStawkaJednostkowa
    {
        private string valField;

        [System.Xml.Serialization.XmlAttribute]
        public string val
        {
            get { return this.valField; }
            set { this.valField = value; }
        }
    }

    [System.Serializable]
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.ComponentModel.DesignerCategory("code")]
    public class DokumentyWniosekSzczegolowyBudzetProjektuKosztyPosrednieZadanieZlecone
    {
        private string valField;

        [System.Xml.Serialization.XmlAttribute]
        public string val
        {
            get { return this.valField; }
            set { this.valField = value; }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class DokumentyWniosekSzczegolowyBudzetProjektuMetodologiaWyliczenia
    {
        private string valField;

        [System.Xml.Serialization.XmlAttribute]
        public string val
        {
            get { return this.valField; }
            set { this.valField = value; }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class DokumentyWniosekSzczegolowyBudzetProjektuZaliczycDoPomocyPublicznej
    {
        private string valField;

        [System.Xml.Serialization.XmlAttribute]
        public string val
        {
            get { return this.valField; }
            set { this.valField = value; }
        }
    }

    [System.Serializable]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class DokumentyWniosekSzczegolowyBudzetProjektuNieDotyczyKosztyPosrednie
    {
        private string valField;

        [System.Xml.Serialization.XmlAttribute]
        public string val
        {
            get { return this.valField; }
            set { this.valField = value; }
        }
    }

    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough]
    public class DokumentyWniosekCzysty
    {
        private string valField;

        [System.Xml.Serialization.XmlAttribute]
        public string val
        {
            get { return this.valField; }
            set { this.valField = value; }
        }
    }

    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThrough]
    public class DokumentySumaKontrolna
    {
        private string valField;

        [System.Xml.Serialization.XmlAttribute]
        public string val
        {
            get { return this.valField; }
            set { this.valField = value; }
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Xml.Serialization.XmlRoot(Namespace = "", IsNullable = false)]
    public class NewDataSet
    {
        private object[] itemsField;

        [System.Xml.Serialization.XmlElement("M", typeof(M))]
        [System.Xml.Serialization.XmlElement("Adres", typeof(Adres))]
        [System.Xml.Serialization.XmlElement("CelProjektu", typeof(CelProjektu))]
        [System.Xml.Serialization.XmlElement("Dokumenty", typeof(Dokumenty))]
        [System.Xml.Serialization.XmlElement("Ogolem", typeof(Ogolem))]
        [System.Xml.Serialization.XmlElement("K", typeof(K))]
        [System.Xml.Serialization.XmlElement("Kategoria", typeof(Kategoria))]
        [System.Xml.Serialization.XmlElement("Pozycja", typeof(Pozycja))]
        [System.Xml.Serialization.XmlElement("Wojewodztwo", typeof(Wojewodztwo))]
        [System.Xml.Serialization.XmlElement("CelSzczegolowy", typeof(CelSzczegolowy))]
        [System.Xml.Serialization.XmlElement("O", typeof(O))]
        [System.Xml.Serialization.XmlElement("EdycjaKolumnyO", typeof(EdycjaKolumnyO))]
        [System.Xml.Serialization.XmlElement("NieDotyczy", typeof(NieDotyczy))]
        [System.Xml.Serialization.XmlElement("Rok", typeof(Rok))]
        [System.Xml.Serialization.XmlElement("StatusPrawny", typeof(StatusPrawny))]
        [System.Xml.Serialization.XmlElement("Uzasadnienie", typeof(Uzasadnienie))]
        public object[] Items
        {
            get { return this.itemsField; }
            set { this.itemsField = value; }
        }
    }
}
