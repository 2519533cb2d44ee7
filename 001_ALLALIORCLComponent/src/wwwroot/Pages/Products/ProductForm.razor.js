// The product form's own module (imported on first render, no function of it is called).
export {};
