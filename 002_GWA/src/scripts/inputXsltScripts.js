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

function usunZadanie(guid) {
    if (confirm('Usunąć zadanie wraz z jego kosztami?')) {
        sendCommand(SZB, 'UsunGuid', '', guid);
    }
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
    sendCommand('', 'Date');
    return false;
}

function dodajEtap(guidZadania) {
    sendCommand('', 'GuidHarmonogram', guidZadania, '');
    return false;
}

// Zmiana pola, od którego zależą inne pola (np. priorytet -> lista działań).
function odswiez(el) {
    doPost();
    return true;
}
