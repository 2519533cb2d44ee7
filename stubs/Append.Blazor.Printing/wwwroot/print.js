// Stand-in for Append.Blazor.Printing's script: loads the document into a hidden frame and opens the print dialog.
export function print(printable, base64, showModal) {
    let url = printable;
    if (base64) {
        const data = printable.substring(printable.indexOf(',') + 1);
        const bytes = Uint8Array.from(atob(data), c => c.charCodeAt(0));
        url = URL.createObjectURL(new Blob([bytes], { type: 'application/pdf' }));
    }
    const frame = document.createElement('iframe');
    frame.style.cssText = 'position:fixed;right:0;bottom:0;width:0;height:0;border:0;visibility:hidden';
    frame.src = url;
    frame.onload = () => {
        frame.contentWindow.focus();
        frame.contentWindow.print();
    };
    document.body.appendChild(frame);
}
