// Polecenia wywoływane przez pola i przyciski formularza wniosku (szablon edycji).

var SZB = 'Wniosek/SzczegolowyBudzetProjektu/Kategoria';

// Dodaje kopię wiersza-wzoru (pierwszego elementu XPath) na końcu listy.
function dodajWiersz(xpath) {
    sendCommand(xpath, 'Row', '', '1');
    return false;
}

// Usuwa element XPath[pozycja].
function usunWiersz(xpath, pozycja) {
    if (confirm('Usunąć wiersz?')) {
        sendCommand(xpath, 'Usun', '', pozycja);
    }
    return false;
}

function dodajZadanie() {
    sendCommand('', 'AllRows');
    return false;
}

// Usunięcie zadania lub kosztu zmienia sumy: serwer odpowiada wywołaniem calculateBudget
// (WalidacjaKosztyOgolem), które przelicza budżet.
function usunZadanie(guid) {
    if (confirm('Usunąć zadanie wraz z jego kosztami?')) {
        InvokeMethodNow('WalidacjaKosztyOgolem', guid);
        sendCommand(SZB, 'UsunGuid', '', guid);
    }
    return false;
}

function usunKoszt(xpath, pozycja) {
    if (confirm('Usunąć koszt?')) {
        InvokeMethodNow('WalidacjaKosztyOgolem', xpath);
        sendCommand(xpath, 'Usun', '', pozycja);
    }
    return false;
}

// Zwija (v = "0") lub rozwija (v = "1") zadanie: polecenie "command" ustawia atrybut v elementu xpath.
function zwinZadanie(xpath, v) {
    sendCommand(xpath, v, 'v', 'command');
    return false;
}

// Dodaje pozycję kosztu do zadania o podanym guid.
function dodajKoszt(guid) {
    sendCommand(SZB, 'Guid', guid, '2');
    return false;
}

function przeliczBudzet() {
    sendCommand('', 'WyliczanieBudzetu');
    return false;
}

// Tworzy lata budżetów i harmonogramu z okresu realizacji projektu.
function utworzTabele() {
    gwaDatyZmienione = false;
    sendCommand('', 'Date');
    return false;
}

function dodajEtap(guidZadania) {
    sendCommand('', 'GuidHarmonogram', guidZadania, '');
    return false;
}

// Zmiana pola, od którego zależą inne pola (np. priorytet -> lista działań); metoda silnika
// porządkuje wniosek po zmianie (np. UsunRegiony, UsunPartnerow), a gdy podano wartosc, tylko po
// wybraniu tej wartości (DodajZadanieWspolpracyPonadnarodowej dla T).
function odswiez(el, metoda, wartosc) {
    if (metoda && (!wartosc || el.value === wartosc)) {
        InvokeMethod(metoda);
    }
    doPost();
    return true;
}

// Jak odswiez, ale porządkowanie wniosku jest poleceniem strony (np. UsunKomponentemPonadnarodowym), wysyłanym,
// gdy nowa wartość zaczyna się od wartosc (pusta: zawsze); inna wartość tylko odświeża stronę.
function odswiezPoleceniem(el, polecenie, wartosc) {
    if (el.value.indexOf(wartosc) === 0) {
        sendCommand('', polecenie);
    } else {
        doPost();
    }
    return true;
}

// Polecenie strony z przycisku szablonu (np. DodajWskaznik, UsunCel): add = numer elementu nadrzędnego, rows = pozycja;
// pytanie: potwierdzenie przed usunięciem.
function polecenie(add, mod, rows, pytanie) {
    if (!pytanie || confirm(pytanie)) {
        sendCommand(add, mod, '', rows);
    }
    return false;
}

// Koszt szczegółowego budżetu 7.5 (AddCategoryRow, RemoveCategoryRow): guid zadania (30000... dla kosztów pośrednich) i
// pozycja wiersza wśród kosztów tego rodzaju; po usunięciu serwer odpowiada przeliczeniem budżetu, jak w usunKoszt.
function kosztZadania(mod, guid, pozycja) {
    if (mod === 'RemoveCategoryRow') {
        if (!confirm('Usunąć koszt?')) {
            return false;
        }
        InvokeMethodNow('WalidacjaKosztyOgolem', guid);
    }
    sendCommand(SZB, mod, guid, pozycja);
    return false;
}

// Ustawienie kosztów pośrednich 7.5: polecenie strony dla TAK albo dla NIE (col: 'true' / 'false', jak czyta
// KosztyPosrednieValueChanged), po nim przeliczenie budżetu (serwer odpowiada calculateBudget).
function ustawienieKosztow(el, polecenieTak, polecenieNie) {
    InvokeMethodNow('WalidacjaKosztyOgolem', el.id);
    sendCommand('', el.value === 'T' ? polecenieTak : polecenieNie, el.value === 'T' ? 'true' : 'false');
    return true;
}

// Harmonogram personelu 7.5: osoba to EtapHarmonogramu z atrybutem guid (pierwszy to wzór), jej wiersze to Etap z guidPersonel.
var OSOBY = 'Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[@guid]';

function osoba(mod, guid) {
    if (mod === 'RowHarmonogram') {
        sendCommand(OSOBY, mod, '', 1);
    } else if (mod === 'GuidHarmonogramOsoba') {
        sendCommand(OSOBY + '/Etap', mod, guid, 1);
    } else if (confirm('Usunąć osobę z harmonogramu?')) {
        sendCommand(OSOBY + '/Etap', mod, '', guid);
    }
    return false;
}
