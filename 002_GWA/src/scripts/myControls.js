// Zakładki wniosku i przyciski menu.

// Przełącza zakładkę: serwer wyświetla zakładkę wskazaną w hfActiveDiv.
function pokazZakladke(id) {
    $('hfActiveDiv').value = id;
    doPost();
    return false;
}

// Zmieniono okres realizacji projektu po utworzeniu tabel budżetu i harmonogramu.
var gwaDatyZmienione = false;

// Po zmianie dat podgląd, PDF, zapis i eksport idą poleceniem Date..., które najpierw odtwarza lata
// budżetu i harmonogramu; podgląd, zapis i eksport są potem wysyłane zwykłym przyciskiem.
var gwaPoleceniaDat = { btnPodglad: 'DatePodglad', btnWygeneruj: 'DateZapisz', btnZapiszXml: 'DateZapiszXml', btnCsv: 'DateEksport' };
var gwaNastepnyPrzycisk = null;

// Ukryte przyciski strony (btnZapiszXml, btnSprawdz, ...).
function wyslijPrzycisk(id) {
    if (gwaDatyZmienione && gwaPoleceniaDat[id]) {
        gwaDatyZmienione = false;
        gwaNastepnyPrzycisk = id === 'btnWygeneruj' ? null : id;
        sendCommand('', gwaPoleceniaDat[id]);
        return false;
    }
    doPost(id);
    return false;
}

// Wywoływane po odpowiedzi serwera: przycisk odłożony przez wyslijPrzycisk.
function wyslijNastepnyPrzycisk() {
    var id = gwaNastepnyPrzycisk;
    gwaNastepnyPrzycisk = null;
    if (id) {
        setTimeout(function () { doPost(id); }, 0);
    }
}

function nowyWniosek() {
    if (confirm('Utworzyć nowy wniosek? Niezapisane dane bieżącego wniosku zostaną utracone.')) {
        sendCommand('', 'NowyDokument');
    }
    return false;
}
