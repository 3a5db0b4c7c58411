// The JS functions the portal and the component library call through IJSRuntime.
window.downloadFileFromStream = async (fileName, contentStreamReference) => {
    const url = URL.createObjectURL(new Blob([await contentStreamReference.arrayBuffer()]));
    const anchor = document.createElement('a');
    anchor.href = url;
    anchor.download = fileName ?? '';
    anchor.click();
    anchor.remove();
    URL.revokeObjectURL(url);
};
window.goBack = () => history.back();
window.blazorOpen = (url) => window.open(url, '_blank');
window.invokePrint = (showDialog) => { if (showDialog) setTimeout(() => window.print(), 500); };
window.scrollToTop = () => window.scrollTo(0, 0);
window.clipboardCopy = { copyText: (text) => navigator.clipboard.writeText(text) };
window.redirect = (url) => window.location.assign(url);
