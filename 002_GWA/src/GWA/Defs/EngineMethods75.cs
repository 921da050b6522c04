/*
 * Overrides two calculations: a budget figure read after rerunning the budget calculations on a
 * clone, and the section-3 text check, which cuts the limit by 5000 when the risk table holds
 * text.
 */
using System;

namespace GWA.Defs
{
    public class EngineMethods75 : EngineMethods64
    {
        [GWA.Engine.ClientVisibleMethod]
        public override double WyliczKosztyOgolem(XmlDocClass _xmlDoc)
        {
            // Works on a clone, so the recalculation leaves the caller's document unchanged.
            XmlDocClass xmlDoc = _xmlDoc.Clone();
            przeliczanieSzczegolowyBudzet(xmlDoc);
            przeliczeniaBudzetu(xmlDoc);
            var ogolemNode = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/BudzetProjektu/KategoriaWydatku/Kategoria[Kategoria/@val='4.3 Wnioskowane dofinansowanie (4.1 – 4.2)']/Ogolem");
            double ogolem = double.Parse(ogolemNode.Attributes["val"].Value.Replace('.', ','));
            return ogolem;
        }

        public override bool IloscZnakowCzesc3Check()
        {
            XmlDocClass doc = GWASession.CurrentXmlDoc;

            int iloscZnakow = GetIloscZnakowCzesc3();
            int ilosc;

            ilosc = IloscZnakowCzesc3Tabela34Calculate(doc);

            if (ilosc > 0)
            {
                ilosc = IloscZnakowCzesc3Calculate(doc);

                // Counting the risk table rewrites it in the session document; for example, a
                // 25000 limit with risk text present allows 20000 in the other sections.
                if (ilosc > iloscZnakow - 5000)
                {
                    return false;
                }
                else
                    return true;

            }
            else
            {
                ilosc = IloscZnakowCzesc3Calculate(doc);

                if (ilosc > iloscZnakow)
                {
                    return false;
                }
                else
                    return true;

            }

        }
    }
}
