// Polskie nazwy dni i miesięcy kalendarza.
Calendar._DN = ['Niedziela', 'Poniedziałek', 'Wtorek', 'Środa', 'Czwartek', 'Piątek', 'Sobota'];
Calendar._SDN = ['Nd', 'Pn', 'Wt', 'Śr', 'Cz', 'Pt', 'So'];
Calendar._FD = 1;
Calendar._MN = ['Styczeń', 'Luty', 'Marzec', 'Kwiecień', 'Maj', 'Czerwiec', 'Lipiec', 'Sierpień', 'Wrzesień', 'Październik', 'Listopad', 'Grudzień'];
Calendar._TT = {
    PREV_YEAR: 'Poprzedni rok',
    PREV_MONTH: 'Poprzedni miesiąc',
    NEXT_MONTH: 'Następny miesiąc',
    NEXT_YEAR: 'Następny rok',
    CLOSE: 'Zamknij'
};
