/*
 * Loads an uploaded application XML into the 3.2 generator and decides how to accept it. It first
 * checks that the year rows of the schedule, the budget and the detailed budget agree with the
 * project's DataOd and DataDo years. It then edits the document in place: it swaps <br> for
 * newlines, adds missing elements with defaults, inserts a public-aid cost row, tidies two names
 * and stamps version 3.2. If the year or row checks fail, the budget and schedule sections are
 * rebuilt from the empty 3.2 template. Otherwise the checksum taken before these edits decides
 * between a clean load, a load with an error message, or rejection. ComputeCheckSum hashes a
 * stripped clone with MD5 and formats part of the digest as four hex groups;
 * Calculate_ProjectCharacteristics zero-fills participant counts and totals three of them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using System.Xml;
using GWA.Engine;
using GWA.Utils;
using System.Web.UI.HtmlControls;

namespace GWA.Defs
{
	public partial class EngineMethods32 : EngineMethodsBaseClass
	{
		/// <summary>
		/// When true, a document whose checksum does not match is still loaded with an error
		/// message rather than rejected; it is only consulted once the year and row checks have
		/// passed and the checksums differ.
		/// </summary>
		bool PozwalajNaNiezgodnaSume = true;

		/// <summary>
		/// Works on xmlDoc in place and reports through the session's generator page and its log
		/// rather than a return value; a missing page is the only failure here that is thrown to
		/// the caller.
		/// </summary>
		public override void LoadXml(XmlDocClass xmlDoc, string upgradedVersion)
		{
			Generator currentPage = GWASession.GenerPage;
			if (currentPage == null)
			{
				throw new Exception("Brak generatora.... null");
			}
			Logger log = currentPage.Log;
			// Read before any of the edits below, so it reflects the uploaded file rather than the
			// 3.2 stamp applied later.
			string documentGeneratorVersion = xmlDoc.WersjaWnioskuVal;

			string checksum = xmlDoc.SumaKontrolnaVal;
			// Both values are taken before any migration below, so the later comparison judges the
			// file as uploaded, not as edited here.
			string computedChecksum = ComputeCheckSum(xmlDoc);

			// Starts true and is cleared by any failed year check, any exception in that block, or
			// any missing budget row; false sends the load down the template-rebuild branch.
			bool czyMoznaWyliczycStatystki = true;
			try
			{
				// Dates are expected as dot-separated text with the year third, e.g. "01.03.2010"
				// gives "2010" from Split('.')[2]; a missing node or a shorter date throws and is
				// caught below.
				string dataOd = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//DataOd")).GetAttribute(XmlNames.ValAttr);
				string dataDo = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//DataDo")).GetAttribute(XmlNames.ValAttr);

				// Each XPath collects the year rows of one table, in document order, so index 0 is
				// the first year and Count - 1 the last.
				XmlNodeList harmonogramNodeList = xmlDoc.DocumentElement.SelectNodes("//HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[position()=2]/Etap[position()=2]/Rok");
				XmlNodeList budzetNodeList = xmlDoc.DocumentElement.SelectNodes("//BudzetProjektu/KategoriaWydatku/Kategoria[position()=3]/Rok");
				XmlNodeList szczegolowyBudzetNodeList = xmlDoc.DocumentElement.SelectNodes("//SzczegolowyBudzetProjektu/Kategoria[position()=3]/Rok");

				//koszt od lat
				string szczegBudzetOd = ((XmlElement)szczegolowyBudzetNodeList[0]).GetAttribute(XmlNames.ValAttr);
				string szczegBudzetDo = ((XmlElement)szczegolowyBudzetNodeList[szczegolowyBudzetNodeList.Count - 1]).GetAttribute(XmlNames.ValAttr);
				//kategorie od lat
				string szczegBudzetKategorieOd = ((XmlElement)budzetNodeList[0]).GetAttribute(XmlNames.ValAttr);
				string szczegBudzetKategorieDo = ((XmlElement)budzetNodeList[budzetNodeList.Count - 1]).GetAttribute(XmlNames.ValAttr);
				// The schedule's start year is taken from its second row, not its first, and only
				// its first four characters are compared below.
				string szczegHarmOd = ((XmlElement)harmonogramNodeList[1]).GetAttribute(XmlNames.ValAttr);
				string szczegHarmDo = ((XmlElement)harmonogramNodeList[harmonogramNodeList.Count - 1]).GetAttribute(XmlNames.ValAttr);

				// The last schedule year is the reference for all three tables; non-numeric text
				// makes ToInt32 throw, which is caught and clears the flag.
				int rokDo = System.Convert.ToInt32(szczegHarmDo);
				int licznik;

				// The first and last schedule years must match the project dates. For example,
				// DataOd "01.03.2010" and DataDo "31.12.2012" need row 1 to start with "2010" and
				// the last row to be "2012".
				if (szczegHarmOd.Substring(0, 4) == dataOd.Split('.')[2] && szczegHarmDo == dataDo.Split('.')[2])
				{
					licznik = 0;
					if (harmonogramNodeList.Count > 2) // jeden rok wiecej ze względu na początek realizacji
					{
						// Walks backwards and stops above index 2, so rows 0 to 2 are never
						// checked here. With 6 rows and rokDo 2012, rows 5, 4 and 3 must read
						// 2012, 2011 and 2010.
						for (int i = harmonogramNodeList.Count - 1; i > 2; i--)
						{
							if (((XmlElement)harmonogramNodeList[i]).GetAttribute(XmlNames.ValAttr) != System.Convert.ToString(rokDo - licznik))
							{
								czyMoznaWyliczycStatystki = false;
							}
							licznik++;
						}
					}
				}
				else
				{
					czyMoznaWyliczycStatystki = false;
				}
				// Budget years must equal the date years exactly, with no four-character cut as
				// for the schedule.
				if (szczegBudzetKategorieOd == dataOd.Split('.')[2] && szczegBudzetKategorieDo == dataDo.Split('.')[2])
				{
					licznik = 0;
					if (budzetNodeList.Count > 1)
					{
						// Unlike the schedule loop, this one reaches index 0, so every budget row
						// must form a consecutive run ending at rokDo: three rows with rokDo 2012
						// must read 2010, 2011, 2012. A single row skips the loop.
						for (int i = budzetNodeList.Count - 1; i > -1; i--)
						{
							if (((XmlElement)budzetNodeList[i]).GetAttribute(XmlNames.ValAttr) != System.Convert.ToString(rokDo - licznik))
							{
								czyMoznaWyliczycStatystki = false;
							}
							licznik++;
						}
					}
				}
				else
				{
					czyMoznaWyliczycStatystki = false;
				}
				// Same rule as the budget table, applied to the detailed budget, still measured
				// against the schedule's last year.
				if (szczegBudzetOd == dataOd.Split('.')[2] && szczegBudzetDo == dataDo.Split('.')[2])
				{
					licznik = 0;
					if (szczegolowyBudzetNodeList.Count > 1)
					{
						for (int i = szczegolowyBudzetNodeList.Count - 1; i > -1; i--)
						{
							if (((XmlElement)szczegolowyBudzetNodeList[i]).GetAttribute(XmlNames.ValAttr) != System.Convert.ToString(rokDo - licznik))
							{
								czyMoznaWyliczycStatystki = false;
							}
							licznik++;
						}
					}
				}
				else
				{
					czyMoznaWyliczycStatystki = false;
				}
			}
			catch (Exception ex)
			{
				// Any exception in the block above, such as a missing node, an index past the end
				// of a list or a bad date, counts as a failed check rather than stopping the load.
				czyMoznaWyliczycStatystki = false;
			}

			// Each statement dereferences its node directly, so the first missing node throws and
			// leaves the fields after it unconverted; the failure is then ignored.
			try
			{// zastepuje wszystkie tagi nową linią przed wysłaniem do generatora
				((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//KlasyfikacjaProjektu/CelProjektu")).SetAttribute("val", ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//KlasyfikacjaProjektu/CelProjektu")).GetAttribute("val").Replace("<br>", "\n"));
				((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//KlasyfikacjaProjektu/GrupyDocelowe")).SetAttribute("val", ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//KlasyfikacjaProjektu/GrupyDocelowe")).GetAttribute("val").Replace("<br>", "\n"));
				((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//KlasyfikacjaProjektu/Dzialania")).SetAttribute("val", ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//KlasyfikacjaProjektu/Dzialania")).GetAttribute("val").Replace("<br>", "\n"));
				((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//KlasyfikacjaProjektu/Rezultaty")).SetAttribute("val", ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//KlasyfikacjaProjektu/Rezultaty")).GetAttribute("val").Replace("<br>", "\n"));
				((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//KlasyfikacjaProjektu/PotencjalProjektodawcy")).SetAttribute("val", ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//KlasyfikacjaProjektu/PotencjalProjektodawcy")).GetAttribute("val").Replace("<br>", "\n"));
				((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//KlasyfikacjaProjektu/CelProjektu")).SetAttribute("val", ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//KlasyfikacjaProjektu/CelProjektu")).GetAttribute("val").Replace("<br>", "\n"));
			}
			catch (Exception ex)
			{

			}

			//U02/U21/U31/32-33
			try
			{
				((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//SzczegolowyBudzetProjektu/LiczycProcentyKP")).GetAttribute(XmlNames.ValAttr);
			}
			catch
			{
				// Reached when LiczycProcentyKP is absent: SelectSingleNode gives null and
				// GetAttribute on it throws, so the element is appended with the value "T".
				XmlNode LiczycProcentyKPNode = xmlDoc.CreateElement("LiczycProcentyKP");
				XmlAttribute LiczycProcentyKPAttr = xmlDoc.CreateAttribute(XmlNames.ValAttr);
				LiczycProcentyKPAttr.Value = "T";
				LiczycProcentyKPNode.Attributes.Append(LiczycProcentyKPAttr);
				((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("//SzczegolowyBudzetProjektu")).AppendChild(LiczycProcentyKPNode);
			}

			//usunac node w tym jako cross-financing - wymagane tylko dla 2.4
			try
			{
				// This path is relative to the document element. Only the first Kategoria whose
				// inner label matches is removed, and any failure, including no match, is ignored.
				XmlElement old = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu"));
				old.RemoveChild(old.SelectSingleNode("Kategoria[Kategoria/@val='w tym jako cross-financing']"));
			}
			catch
			{ }

			try
			{
				//podmien Lp Uzasadnienia z 0 na *
				XmlNode uzasadnienieTresc = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/Uzasadnieniekosztow/Uzasadnienie[Lp/@val='0']/Tresc");
				// Only the first justification with Lp value 0 is relabelled; if it or its desc
				// attribute is missing, the exception is swallowed.
				uzasadnienieTresc.Attributes["desc"].Value = "Uzasadnienie dla cross-financingu i kosztów pośrednich w projekcie:";
			}
			catch (Exception ex)
			{ }


			//usunięcie numeru alfabetycznego z nazwy działania
			try
			{
				XmlNode nazwaDzialania = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/NumerINazwaDzialania");
				// Example: "6.1 Nazwa" splits on '.' into two parts, so it is re-split at the
				// first space into "6.1" and "Nazwa" and rebuilt as "6.1. Nazwa". "6.1.1 Nazwa"
				// gives three parts with a numeric second part and is left unchanged.
				string[] nazwaEtapuTab = nazwaDzialania.Attributes["val"].Value.Split(".".ToCharArray());
				int temp;
				if (nazwaEtapuTab.Length < 3 || !int.TryParse(nazwaEtapuTab[1], out temp))
				{
					string[] nazwaEtapuNumAlfaTab = nazwaDzialania.Attributes["val"].Value.Split(" ".ToCharArray(), 2);
					// A value with no space yields one part and is left as it is.
					if (nazwaEtapuNumAlfaTab.Length > 1)
					{
						nazwaDzialania.Attributes["val"].Value = nazwaEtapuNumAlfaTab[0] + ". " + nazwaEtapuNumAlfaTab[1];
					}
				}
			}
			catch
			{
			}

			//usunięty ogonek z nazwy Instytucji
			try
			{
				XmlNode instytucja = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/Instytucja");
				// The two replacements are exclusive; a name containing both phrases has only the
				// first one replaced.
				if (instytucja.Attributes["val"].Value.Contains("Województwa Łódzkiego"))
				{
					instytucja.Attributes["val"].Value = instytucja.Attributes["val"].Value.Replace("Województwa Łódzkiego", "w Łodzi");
				}
				else if (instytucja.Attributes["val"].Value.Contains("Pracy Poznaniu"))
				{
					instytucja.Attributes["val"].Value = instytucja.Attributes["val"].Value.Replace("Pracy Poznaniu", "Pracy w Poznaniu");
				}
			}
			catch
			{ }

			//U02 POMOC PUBLICZNA
			try
			{
				// The element is added with the default "N" only when absent, so a value already
				// in the file is kept; if the detailed budget is missing, AppendChild on null
				// throws and the step is skipped.
				XmlNode zaliczycDoPomocy = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu/ZaliczycDoPomocyPublicznej");
				if (zaliczycDoPomocy == null)
				{
					XmlNode zaliczycDoPomocyNode = xmlDoc.CreateElement("ZaliczycDoPomocyPublicznej");
					XmlAttribute zaliczycDoPomocyAttr = xmlDoc.CreateAttribute("val");
					zaliczycDoPomocyAttr.Value = "N";
					zaliczycDoPomocyNode.Attributes.Append(zaliczycDoPomocyAttr);
					xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu").AppendChild(zaliczycDoPomocyNode);
				}
			}
			catch
			{ }

			{
				//[U31U27&U32U27]Umieszczenie komórek wyliczających koszty objęte pomocą publczną i pozostałą
				try
				{
					// The row is built only when no row with this label exists, so loading the
					// same file again does not add a second one.
					XmlElement pomocPubliczna = (XmlElement)((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu")).SelectSingleNode("Kategoria[Kategoria/@val='w tym objęte pomocą publiczną']");
					if (pomocPubliczna == null)
					{
						// One Rok child is created per year column of the direct-costs row, so the
						// new row has as many year cells as that row.
						int countRok = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu")).SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY BEZPOŚREDNIE (4.1.1)']").SelectNodes("Rok").Count;

						XmlElement szczegolowyBudzetProjektuElement = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu");
						// The new row goes right after the indirect-costs row; if that row is
						// missing, XmlNode.InsertAfter with a null reference node puts it first
						// among the children.
						XmlNode prev = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu")).SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY POŚREDNIE (4.1.2)']");

						// The outer Kategoria carries add, break, color and csvType attributes,
						// and its first child is an inner Kategoria holding the label that the
						// check above searches for.
						XmlNode pomocPublicznaNode = xmlDoc.CreateElement("Kategoria");
						XmlAttribute pomocPublicznaAddAttr = xmlDoc.CreateAttribute("add");
						pomocPublicznaAddAttr.Value = "-1";
						pomocPublicznaNode.Attributes.Append(pomocPublicznaAddAttr);
						XmlAttribute pomocPublicznaBreakAttr = xmlDoc.CreateAttribute("break");
						pomocPublicznaBreakAttr.Value = "1";
						pomocPublicznaNode.Attributes.Append(pomocPublicznaBreakAttr);
						XmlAttribute pomocPublicznaColorAttr = xmlDoc.CreateAttribute("color");
						pomocPublicznaColorAttr.Value = "2";
						pomocPublicznaNode.Attributes.Append(pomocPublicznaColorAttr);
						XmlAttribute pomocPublicznaCsvTypeAttr = xmlDoc.CreateAttribute("csvType");
						pomocPublicznaCsvTypeAttr.Value = "5";
						pomocPublicznaNode.Attributes.Append(pomocPublicznaCsvTypeAttr);

						XmlNode pomocPublicznaKategoria = xmlDoc.CreateElement("Kategoria");
						XmlAttribute pomocPublicznaKategoriaAttr = xmlDoc.CreateAttribute("val");
						pomocPublicznaKategoriaAttr.Value = "w tym objęte pomocą publiczną";
						pomocPublicznaKategoria.Attributes.Append(pomocPublicznaKategoriaAttr);
						XmlAttribute pomocPublicznaKategoriaBreakAttr = xmlDoc.CreateAttribute("break");
						pomocPublicznaKategoriaBreakAttr.Value = "1";
						pomocPublicznaKategoria.Attributes.Append(pomocPublicznaKategoriaBreakAttr);
						pomocPublicznaNode.AppendChild(pomocPublicznaKategoria);

						//żeby nie sforowane wartoci są wpisywane 0 
						for (int i = 0; i < countRok; i++)
						{
							// Each year cell gets a Suma of "0.00" marked editable.
							XmlNode pomocPublicznaRokNode = xmlDoc.CreateElement("Rok");
							XmlNode pomocPublicznaRokSumaNode = xmlDoc.CreateElement("Suma");
							XmlAttribute pomocPublicznaRokSumaValAttr = xmlDoc.CreateAttribute("val");
							pomocPublicznaRokSumaValAttr.Value = "0.00";
							pomocPublicznaRokSumaNode.Attributes.Append(pomocPublicznaRokSumaValAttr);
							XmlAttribute pomocPublicznaRokSumaEditAttr = xmlDoc.CreateAttribute("edit");
							pomocPublicznaRokSumaEditAttr.Value = "1";
							pomocPublicznaRokSumaNode.Attributes.Append(pomocPublicznaRokSumaEditAttr);
							pomocPublicznaRokNode.AppendChild(pomocPublicznaRokSumaNode);
							pomocPublicznaNode.AppendChild(pomocPublicznaRokNode);
						}

						// The variable pomocPublicznaAddAttr is reused for three new attributes;
						// the "add" attribute it held is already attached to the row and stays
						// unchanged.
						XmlNode pomocPublicznaRazemNode = xmlDoc.CreateElement("Razem");
						pomocPublicznaAddAttr = xmlDoc.CreateAttribute("val");
						pomocPublicznaAddAttr.Value = "0.00";
						pomocPublicznaRazemNode.Attributes.Append(pomocPublicznaAddAttr);
						pomocPublicznaAddAttr = xmlDoc.CreateAttribute("edit");
						pomocPublicznaAddAttr.Value = "1";
						pomocPublicznaRazemNode.Attributes.Append(pomocPublicznaAddAttr);
						pomocPublicznaAddAttr = xmlDoc.CreateAttribute("Pozycja");
						pomocPublicznaAddAttr.Value = "";
						pomocPublicznaRazemNode.Attributes.Append(pomocPublicznaAddAttr);
						pomocPublicznaNode.AppendChild(pomocPublicznaRazemNode);

						// Runs only after every cell and the Razem total are attached, so the row
						// enters the budget complete.
						szczegolowyBudzetProjektuElement.InsertAfter(pomocPublicznaNode, prev);
					}
				}
				catch
				{ }
			}

			//U18 Projekt z komponentem ponadnarodwym
			try
			{
				// The project data gets this flag with the default "N" only when it is absent;
				// failures are ignored.
				XmlNode projektZKomponentemPonadnarodowym = xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu/ProjektZKomponentemPonadnarodowym");
				if (projektZKomponentemPonadnarodowym == null)
				{
					XmlNode projektZKomponentemPonadnarodowymNode = xmlDoc.CreateElement("ProjektZKomponentemPonadnarodowym");
					XmlAttribute projektZKomponentemPonadnarodowymAttr = xmlDoc.CreateAttribute("val");
					projektZKomponentemPonadnarodowymAttr.Value = "N";
					projektZKomponentemPonadnarodowymNode.Attributes.Append(projektZKomponentemPonadnarodowymAttr);
					xmlDoc.DocumentElement.SelectSingleNode("Wniosek/DaneProjektu").AppendChild(projektZKomponentemPonadnarodowymNode);
				}
			}
			catch
			{ }

			((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/NumerWersji")).SetAttribute("val", "3.2");

			// Taken after the edits and the version stamp; the branches below decide with the
			// earlier pair from the start of the method.
			string sumaKontrolnaDokumentuWczytanego = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("SumaKontrolna")).GetAttribute("val");
			string sumaKontrolnaObliczona = ComputeCheckSum(xmlDoc.Clone());

			if (czyMoznaWyliczycStatystki)
			{
				// The year checks alone are not enough: every row looked up below must also exist
				// in the detailed budget, or the document goes to the rebuild branch.
				XmlElement szczegOszac = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/SzczegolowyBudzetProjektu");
				if (szczegOszac == null)
				{
					czyMoznaWyliczycStatystki = false;
				}
				else
				{
					XmlElement element41 = (XmlElement)szczegOszac.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY OGÓŁEM (4.1)']");
					if (element41 == null)
					{
						czyMoznaWyliczycStatystki = false;
					}
					XmlElement element411 = (XmlElement)szczegOszac.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY BEZPOŚREDNIE (4.1.1)']");
					if (element411 == null)
					{
						czyMoznaWyliczycStatystki = false;
					}
					XmlElement element412 = (XmlElement)szczegOszac.SelectSingleNode("Kategoria[Kategoria/@val='KOSZTY POŚREDNIE (4.1.2)']");
					if (element412 == null)
					{
						czyMoznaWyliczycStatystki = false;
					}
					XmlElement element413 = (XmlElement)szczegOszac.SelectSingleNode("Kategoria[Kategoria/@val='koszty pośrednie jako % kosztów bezpośrednich']");
					if (element413 == null)
					{
						czyMoznaWyliczycStatystki = false;
					}
					XmlElement element413a = (XmlElement)szczegOszac.SelectSingleNode("Kategoria[Kategoria/@val='Cross-financing w Kosztach ogółem (4.1.3)']");
					if (element413a == null)
					{
						czyMoznaWyliczycStatystki = false;
					}
					//W1.4 3.1
					XmlElement elementDochody = (XmlElement)szczegOszac.SelectSingleNode("Kategoria[@csvType='7']");
					if (elementDochody == null)
					{
						czyMoznaWyliczycStatystki = false;
					}
					XmlElement elementPomocPublicznaObjeta = (XmlElement)szczegOszac.SelectSingleNode("Kategoria[Kategoria/@val='Wydatki objęte pomocą publiczną']");
					if (elementPomocPublicznaObjeta == null)
					{
						czyMoznaWyliczycStatystki = false;
					}
					XmlElement elementPomocPublicznaPozostala = (XmlElement)szczegOszac.SelectSingleNode("Kategoria[Kategoria/@val='Wydatki objęte pomocą pozostałą']");
					if (elementPomocPublicznaPozostala == null)
					{
						czyMoznaWyliczycStatystki = false;
					}
					XmlElement elementWkladPrywatny = (XmlElement)szczegOszac.SelectSingleNode("Kategoria[Kategoria/@val='Wkład prywatny']");
					if (elementWkladPrywatny == null)
					{
						czyMoznaWyliczycStatystki = false;
					}
				}
			}

			// Rebuild branch: the page gets a fixed error text saying which sections were read,
			// and the schedule, budget and detailed budget are replaced by the empty 3.2
			// template's sections.
			if (czyMoznaWyliczycStatystki == false)
			{
				currentPage.errorLabel.Text = "Wystąpił błąd podczas odczytu dokumentu.<br/>" +
					"Odczyt danych z sekcji budżetu i harmonogramu nie był możliwy.<br/>" +
					"Wczytano następujące sekcje dokumentu:<br/>Informacje o projekcjie, " +
					"Beneficjent, Charakterystyka projektu, Oświadczenie.";

				// wyliczanie budżetów harmonogramów i otwarcie pliku w przypadku błędu sumy kontrolnej
				currentPage.ClearValidationErrorList();
				// The empty template's XML is taken from the generator registered under "3.2" and
				// supplies the replacement content.
				XmlDocClass emptyDocument = new XmlDocClass(GWAApp.Instance.Generators["3.2"].EmptyXml);

				// The old section is removed and a new one is appended at the end of Wniosek, so
				// it no longer sits in its original position; its content is copied from the
				// template by InnerXml.
				XmlNode harmOld = xmlDoc.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("HarmonogramRealizacjiProjektu");
				xmlDoc.DocumentElement.SelectSingleNode("Wniosek").RemoveChild(harmOld);
				XmlElement harmNew = xmlDoc.CreateElement("HarmonogramRealizacjiProjektu");
				xmlDoc.DocumentElement.SelectSingleNode("Wniosek").AppendChild(harmNew);
				harmNew.InnerXml = emptyDocument.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("HarmonogramRealizacjiProjektu").InnerXml;

				XmlNode budzOld = xmlDoc.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("BudzetProjektu");
				xmlDoc.DocumentElement.SelectSingleNode("Wniosek").RemoveChild(budzOld);
				XmlElement budzNew = xmlDoc.CreateElement("BudzetProjektu");
				xmlDoc.DocumentElement.SelectSingleNode("Wniosek").AppendChild(budzNew);
				budzNew.InnerXml = emptyDocument.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("BudzetProjektu").InnerXml;

				XmlNode szczegBudzetOld = xmlDoc.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("SzczegolowyBudzetProjektu");
				xmlDoc.DocumentElement.SelectSingleNode("Wniosek").RemoveChild(szczegBudzetOld);
				XmlElement szczegBudzetNew = xmlDoc.CreateElement("SzczegolowyBudzetProjektu");
				xmlDoc.DocumentElement.SelectSingleNode("Wniosek").AppendChild(szczegBudzetNew);
				szczegBudzetNew.InnerXml = emptyDocument.DocumentElement.SelectSingleNode("Wniosek").SelectSingleNode("SzczegolowyBudzetProjektu").InnerXml;

				// Both values are cleared together before the engine is selected and dictionaries
				// added.
				xmlDoc.LastDataDo = xmlDoc.LastDataOd = null;
				xmlDoc.SelectProperEngine();
				xmlDoc.DodajSlowniki();

				// Budgets and schedule are generated only after SelectProperEngine and
				// DodajSlowniki have run on the rebuilt document.
				GWASession.CurrentEngine.Methods.GenerowanieBudzetowIHarmonogramu(xmlDoc);
				// Keeps the upload panel as the active view, unlike the two accepting branches,
				// which switch to the project-information tab.
				currentPage.hfActiveDiv.Value = "uploadPanel";
				currentPage.hfNazwaPliku.Value = currentPage.fuPlikXml.FileName;
			}
			else if (checksum == computedChecksum)
			{
				currentPage.ClearValidationErrorList();
				// Read after NumerWersji was stamped "3.2", so this branch always compares the
				// version read at the start with 3.2.
				string currentTemplateVersion = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/NumerWersji")).GetAttribute(XmlNames.ValAttr);
				currentPage.uploadPanel.Visible = false;

				currentPage.hfActiveDiv.Value = "divTableInformacjeOProjekcie";

				log.AddMessage(string.Format("Dokument został wczytany poprawnie.<BR>\r\n&nbsp;<BR>\r\n\r\nDokument został utworzony przy wykorzystaniu szablonu wniosku w wersji {0}.<BR>\r\n" +
					"Suma kontrolna wczytanego dokumentu jest poprawna i wynosi: {1}<BR>\r\n",
					documentGeneratorVersion, computedChecksum));

				// The extra notice appears only when the uploaded version differs from 3.2,
				// because the checksum of an updated document will change.
				if (documentGeneratorVersion != currentTemplateVersion)
				{
					log.AddMessage(string.Format("Dokument został zaktualizowany do wersji {0}, co wiąże się ze zmianą sumy kontrolnej.<BR>",
						currentTemplateVersion));
				}

				xmlDoc.SelectProperEngine();
				xmlDoc.DodajSlowniki();
				currentPage.hfNazwaPliku.Value = currentPage.fuPlikXml.FileName;

			}
			else if (PozwalajNaNiezgodnaSume == true)
			{
				currentPage.ClearValidationErrorList();
				string currentTemplateVersion = ((XmlElement)xmlDoc.DocumentElement.SelectSingleNode("Wniosek/NumerWersji")).GetAttribute(XmlNames.ValAttr);
				currentPage.uploadPanel.Visible = false;
				currentPage.hfActiveDiv.Value = "divTableInformacjeOProjekcie";

				// The mismatch is logged as an ErrorMessage and PanelInfo is shown, but the
				// document is still accepted the same way as with a matching checksum.
				log.AddMessage(new ErrorMessage(string.Format("Dokument został wczytany.<BR>&nbsp;<BR>\r\nDokument został utworzony przy wykorzystaniu szablonu wniosku w wersji {0}.<BR>\r\n" +
					"Suma kontrolna wczytanego dokumentu jest NIEPRAWIDŁOWA!<BR>\r\n" +
					"DOKUMENT MODYFIKOWANY POZA GENERATOREM WNIOSKÓW!!!<BR>\r\n",
					documentGeneratorVersion)));
				currentPage.PanelInfo.Visible = true;
				if (documentGeneratorVersion != currentTemplateVersion)
				{
					log.AddMessage(string.Format("Dokument został zaktualizowany do wersji {0}.<BR>",
						currentTemplateVersion));
				}

				xmlDoc.SelectProperEngine();
				xmlDoc.DodajSlowniki();
				currentPage.hfNazwaPliku.Value = currentPage.fuPlikXml.FileName;
			}
			else// jeżeli suma kontrolna jest nieprawidlowa i nie mozna pozwalac na niezgodna sume
			{
				// Rejection: the file name is still stored, and CreateNewSessionXml is called in
				// place of engine selection.
				log.AddMessage(new ErrorMessage("Niepoprawna suma kontrolna. Plik wniosku został zmieniony poza Generatorem \r\n" +
							"                            Wniosków Aplikacyjnych. <BR>Import odrzucony."));
				currentPage.ClearValidationErrorList();
				currentPage.hfNazwaPliku.Value = currentPage.fuPlikXml.FileName;
				currentPage.CreateNewSessionXml();
			}

		}

		/// <summary>
		/// Works on a clone so that the caller's document keeps every element this method strips
		/// out.
		/// </summary>
		public override string ComputeCheckSum(XmlDocClass xmlDoc)
		{
			XmlDocClass cloned = xmlDoc.Clone();

			// removing all unnecesary element as slowniki, suma kontrolna itd
			XmlNodeList unnecesaryElements = cloned.DocumentElement.SelectNodes(@"
//Slowniki
|//SumaKontrolna
|//ListaBledow
|//DaneAplikacji
");
			foreach (XmlNode elType in unnecesaryElements)
			{
				if (elType.ParentNode != null)
				{
					elType.ParentNode.RemoveChild(elType);
				}
			}

			// Selects every element that carries a v attribute; each one loses it, so values held
			// in v never change the checksum.
			XmlNodeList vNodes = cloned.SelectNodes(@"//@v/..");
			if (vNodes.Count > 0)
			{
				foreach (XmlNode node in vNodes)
				{
					node.Attributes.Remove(node.Attributes["v"]);
				}
				vNodes = cloned.SelectNodes(@"//@v/..");
			}

			// The hash covers the exact serialized text, so whitespace, attribute order and
			// formatting all change the result.
			string xml = cloned.OuterXml;

			return ComputeCheckSum(xml);
		}

		public override string ComputeCheckSum(string checksumString)
		{
			Encoding encoding = Encoding.UTF8;
			// Hashes the UTF-8 bytes of the string with MD5, which always gives a 16-byte digest.
			byte[] bytesToHash = encoding.GetBytes(checksumString);

			byte[] bytes;
			using (MD5CryptoServiceProvider md5serv = new MD5CryptoServiceProvider())
			{
				md5serv.ComputeHash(bytesToHash);
				bytes = md5serv.Hash;
			}
			string ret = string.Empty;
			// Steps by two, keeping bytes 0, 2, 4 and so on up to 14: eight bytes, or sixteen
			// uppercase hex characters.
			for (int i = 0; i < bytes.Length; i += 2)
			{
				ret += bytes[i].ToString("X2");
			}

			//na wniosek użytkowników suma dzielona jest na cztery podciągi:
			ret = ret.Insert(12, "-");
			// Inserts run from the right so earlier positions stay valid: "0123456789ABCDEF"
			// becomes "0123456789AB-CDEF", then "01234567-89AB-CDEF", then "0123-4567-89AB-CDEF".
			ret = ret.Insert(8, "-");
			ret = ret.Insert(4, "-");

			return ret;
		}

		#region Calculate

		/// <summary>
		/// Zero-fills all fourteen participant fields first, then sets Ogolem to the sum of only
		/// the three top-level groups; the WTym fields are subsets and are not added. For example,
		/// 5 unemployed, 3 inactive and 2 employed give Ogolem 10.
		/// </summary>
		public override void Calculate_ProjectCharacteristics(XmlDocClass xmlDoc)
		{
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/Bezrobotni", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymOsobyDlugotrwaleBezrobotne", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/OsobyNieaktywneZawodowo", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymOsobyUczaceLubKsztalcaceSie", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/Zatrudnieni", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymRolnicy", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymSamozatrudnieni", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymZatrudnieniWMikroprzedsiebiorstwach", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymZatrudnieniWMalychISrednichPrzedsiebiorstwach", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymZatrudnieniWDuzychPrzedsiebiorstwach", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymPracownicyWGorszymPolozeniu", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymCzlonkowieMniejszosciEtnicznychINarodowych", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymMigranci", xmlDoc);
			replaceEmptyToZero("//Wniosek/KlasyfikacjaProjektu/WTymOsobyNiepelnosprawne", xmlDoc);

			int suma = 0;
			suma += XmlDocGetInt("//Wniosek/KlasyfikacjaProjektu/Bezrobotni", xmlDoc);
			suma += XmlDocGetInt("//Wniosek/KlasyfikacjaProjektu/OsobyNieaktywneZawodowo", xmlDoc);
			suma += XmlDocGetInt("//Wniosek/KlasyfikacjaProjektu/Zatrudnieni", xmlDoc);

			XmlDocSetInt("//Wniosek/KlasyfikacjaProjektu/Ogolem", suma, xmlDoc);
		}

		#endregion
	}
}
