// Stands in for Telerik UI for Blazor (not served by NuGet): the browser hooks of the stand-in components.
export function watchMedia(events, media) {
    const query = window.matchMedia(media);
    const changed = e => events.invokeMethodAsync('Changed', e.matches);
    query.addEventListener('change', changed);
    events.invokeMethodAsync('Changed', query.matches);
    return { stop: () => query.removeEventListener('change', changed) };
}

export function tooltip(events, selector) {
    let current = null;
    const over = e => {
        const el = e.target.closest && e.target.closest(selector);
        if (!el || el === current) return;
        leave();
        current = el;
        el.dataset.tooltipTitle = el.getAttribute('title');
        el.removeAttribute('title');
        const r = el.getBoundingClientRect();
        events.invokeMethodAsync('Show', el.dataset.tooltipTitle, r.left, r.top, r.right, r.bottom);
    };
    const leave = () => {
        if (!current) return;
        current.setAttribute('title', current.dataset.tooltipTitle);
        current = null;
        events.invokeMethodAsync('Hide');
    };
    const out = e => { if (current && !current.contains(e.relatedTarget)) leave(); };
    document.addEventListener('mouseover', over);
    document.addEventListener('mouseout', out);
    return { stop: () => { leave(); document.removeEventListener('mouseover', over); document.removeEventListener('mouseout', out); } };
}

export function printPdf(base64) {
    const bytes = Uint8Array.from(atob(base64), c => c.charCodeAt(0));
    const frame = document.createElement('iframe');
    frame.style.display = 'none';
    frame.src = URL.createObjectURL(new Blob([bytes], { type: 'application/pdf' }));
    frame.onload = () => frame.contentWindow.print();
    document.body.appendChild(frame);
}
