// The client page, built as the module builds it (placeholders replaced, AppName "Paint"), in jsdom with a
// recording IntelUnite bridge in place of the hub's client program.
const { test } = require('node:test');
const assert = require('node:assert');
const fs = require('node:fs');
const path = require('node:path');
const { JSDOM } = require('jsdom');

const root = path.join(__dirname, '..', '..');
const read = (file) => fs.readFileSync(path.join(root, file), 'utf8');

// Resolves once the page has sent its first request: the status request, sent when jQuery finds the page ready.
async function openPage() {
    // A function inserts each file as it is, as the module's string.Replace does (no $ patterns).
    const html = read('src/ClientUI/Source/HtmlContent.html')
        .replace('{sitecss}', () => read('src/ClientUI/Source/css/site.css'))
        .replace('{AppLauncherControlJS}', () => read('src/ClientUI/Source/js/AppLauncherControl.min.js'))
        .replace('{JqueryJS}', () => read('node_modules/jquery/dist/jquery.min.js'))
        .replaceAll('{LaunchAppLabelJS}', 'Launch Paint')
        .replaceAll('{INPROGRESSTEXT}', 'Command in progress')
        .replaceAll('{StopAppLabelJS}', 'Stop Paint');
    const sent = [];
    let opened;
    const ready = new Promise((resolve) => { opened = resolve; });
    const dom = new JSDOM(html, {
        runScripts: 'dangerously',
        beforeParse(window) {
            window.IntelUnite = { sendMessage: (message) => { sent.push(message); opened(); } };
        },
    });
    await ready;
    const window = dom.window;
    const request = (i) => ({ DataType: sent[i].DataType, Priority: sent[i].Priority, ...JSON.parse(window.atob(sent[i].Base64Data)) });
    const reply = (dataType, data) => window.onMessage(JSON.stringify({ DataType: dataType, Base64Data: window.btoa(JSON.stringify(data)) }));
    const button = window.document.getElementById('appLauncherButton');
    const progress = () => window.document.getElementById('progressText').textContent;
    return { sent, request, reply, button, progress };
}

test('asks for the status when it opens and shows the reply', { timeout: 5000 }, async () => {
    const page = await openPage();

    assert.deepStrictEqual(page.request(0), { DataType: 5, Priority: 2, MessageProperty: '' });
    page.reply(6, { Result: 1, WelvoDexLaunched: true });
    assert.strictEqual(page.button.textContent, 'Stop Paint');
});

test('a click sends a launch with the button text and a status request, and shows progress until the status reply', { timeout: 5000 }, async () => {
    const page = await openPage();

    page.button.click();
    assert.deepStrictEqual(page.request(1), { DataType: 1, Priority: 2, MessageProperty: 'Launch Paint' });
    assert.deepStrictEqual(page.request(2), { DataType: 5, Priority: 2, MessageProperty: '' });
    assert.strictEqual(page.button.disabled, true);
    assert.strictEqual(page.progress(), 'Command in progress');

    page.reply(6, { Result: 1, WelvoDexLaunched: true });
    assert.strictEqual(page.button.textContent, 'Stop Paint');
    assert.strictEqual(page.button.disabled, false);
    assert.strictEqual(page.progress(), '');

    page.button.click();
    assert.deepStrictEqual(page.request(3), { DataType: 3, Priority: 2, MessageProperty: 'Stop Paint' });
    assert.deepStrictEqual(page.request(4), { DataType: 5, Priority: 2, MessageProperty: '' });
    page.reply(4, { Result: 3 });
    assert.strictEqual(page.button.textContent, 'Launch Paint');
});

test('an error reply shows the state the app is left in, and other messages change nothing', { timeout: 5000 }, async () => {
    const page = await openPage();

    page.button.click();
    page.reply(2, { Result: 5 });
    assert.strictEqual(page.button.textContent, 'Launch Paint');

    page.reply(6, { Result: 1, WelvoDexLaunched: true });
    page.button.click();
    page.reply(4, { Result: 4 });
    assert.strictEqual(page.button.textContent, 'Stop Paint');

    page.reply(1, { MessageProperty: null });
    assert.strictEqual(page.button.textContent, 'Stop Paint');
    assert.strictEqual(page.button.disabled, false);
});
