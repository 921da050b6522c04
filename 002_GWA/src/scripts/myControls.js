// Zakładki wniosku i przyciski menu.

// Przełącza zakładkę: serwer wyświetla zakładkę wskazaną w hfActiveDiv.
function pokazZakladke(id) {
    $('hfActiveDiv').value = id;
    doPost();
    return false;
}

// Ukryte przyciski strony (btnZapiszXml, btnSprawdz, ...).
function wyslijPrzycisk(id) {
    doPost(id);
    return false;
}

function nowyWniosek() {
    if (confirm('Utworzyć nowy wniosek? Niezapisane dane bieżącego wniosku zostaną utracone.')) {
        sendCommand('', 'NowyDokument');
    }
    return false;
}
