// Ostrzeżenie przed wygaśnięciem sesji (hfTimeout: czas sesji w minutach).

var gwaTimeout = null;

function ustawTimeout() {
    var hf = $('hfTimeout');
    var minuty = hf ? parseInt(hf.value, 10) : 0;
    if (gwaTimeout) {
        clearTimeout(gwaTimeout);
        gwaTimeout = null;
    }
    if (minuty > 2) {
        gwaTimeout = setTimeout(function () {
            alert('Za 2 minuty sesja wygaśnie i niezapisane dane wniosku zostaną utracone. Zapisz wniosek lub przejdź do innej zakładki.');
        }, (minuty - 2) * 60000);
    }
}
